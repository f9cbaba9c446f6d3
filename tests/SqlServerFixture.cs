using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using taltanix.data;
using Xunit;

/// <summary>
/// Does the host's part, as ASP.NET would: the app domain is a web application whose Web.config
/// points at the SQL Server stand-in, which the fixture starts on the port that it names.
/// </summary>
public sealed class SqlServerFixture : IDisposable
{
    readonly Process server;

    public SqlServerFixture()
    {
        string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../"));
        AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
        AppDomain.CurrentDomain.SetData(".appVPath", "/");
        AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
        Use("tests-Default");
        string port = ConfigurationManager.AppSettings["ServerName"].Split(',')[1];
        server = Process.Start(new ProcessStartInfo("dotnet", "stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll " + port + " taltanix.data/schema.sql")
        {
            WorkingDirectory = root,
            UseShellExecute = false,
            RedirectStandardOutput = true,
        });
        server.StandardOutput.ReadLine();
    }

    public void Dispose()
    {
        SqlConnection.ClearAllPools();
        server.Kill();
    }

    /// <summary>A request whose Token names the database, as the web application gets it.</summary>
    public static void Use(string token)
    {
        HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/default.aspx", "Token=" + token), new HttpResponse(TextWriter.Null));
    }

    /// <summary>Changes an appSetting for one test, as an edited Web.config would.</summary>
    public static void Setting(string key, string value)
    {
        NameValueCollection settings = ConfigurationManager.AppSettings;
        typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(settings, false);
        settings[key] = value;
    }

    /// <summary>Stores rows with parameters, as new SQL takes its values: Store("t(a,b)", new object[] { 1, 2 }).</summary>
    public static void Store(string tableAndColumns, params object[][] rows)
    {
        SqlConnection connection = DataAdaptor.DataObject.GetConnect();
        try
        {
            foreach (object[] row in rows)
            {
                SqlCommand command = new SqlCommand("insert into " + tableAndColumns + " values(" + string.Join(",", row.Select((v, i) => "@p" + i)) + ")", connection);
                for (int i = 0; i < row.Length; i++) command.Parameters.AddWithValue("@p" + i, row[i] ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
        }
        finally
        {
            connection.Close();
        }
    }
}

[CollectionDefinition("SqlServer")]
public class SqlServerCollection : ICollectionFixture<SqlServerFixture> { }
