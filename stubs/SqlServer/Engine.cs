// Stand-in for SQL Server: runs the project's T-SQL on SQLite. ScriptDom parses each batch; the
// interpreter here carries out IF, BEGIN ... END, EXEC of the schema's procedures and CREATE TABLE
// and PROCEDURE, and hands every other statement to SQLite, rewritten where T-SQL and SQLite part.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
    /// <summary>What one statement gives back: a result set (Names not null) or a row count.</summary>
    sealed class Result
    {
        public string[] Names;
        public string[] DeclaredTypes;
        public List<object[]> Rows = new List<object[]>();
        public int Count;
    }

    /// <summary>An error that goes back to the client as an ERROR token.</summary>
    sealed class SqlError : Exception
    {
        public readonly int Number;
        public SqlError(int number, string message) : base(message) { Number = number; }
    }

    sealed class Engine
    {
        // The procedures of each database, with the token stream that they were parsed from.
        static readonly Dictionary<string, Dictionary<string, (CreateProcedureStatement, IList<TSqlParserToken>)>> Procedures =
            new Dictionary<string, Dictionary<string, (CreateProcedureStatement, IList<TSqlParserToken>)>>(StringComparer.OrdinalIgnoreCase);

        readonly SqliteConnection db;
        readonly Dictionary<string, (CreateProcedureStatement, IList<TSqlParserToken>)> procedures;
        public bool InTransaction;

        public Engine(string dataDirectory, string database, string schemaFile)
        {
            lock (Procedures)
            {
                bool created = !Procedures.TryGetValue(database, out procedures);
                if (created) Procedures[database] = procedures = new Dictionary<string, (CreateProcedureStatement, IList<TSqlParserToken>)>(StringComparer.OrdinalIgnoreCase);
                db = new SqliteConnection("Data Source=" + Path.Combine(dataDirectory, Uri.EscapeDataString(database) + ".db"));
                db.Open();
                db.CreateFunction("tsql_getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), false);
                db.CreateFunction("tsql_left", (string s, int n) => s == null ? null : s.Substring(0, Math.Min(n, s.Length)));
                db.CreateFunction("tsql_right", (string s, int n) => s == null ? null : s.Substring(s.Length - Math.Min(n, s.Length)));
                db.CreateFunction("year", (string d) => d == null ? (int?)null : DateTime.Parse(d, CultureInfo.InvariantCulture).Year);
                db.CreateFunction("month", (string d) => d == null ? (int?)null : DateTime.Parse(d, CultureInfo.InvariantCulture).Month);
                db.CreateFunction("day", (string d) => d == null ? (int?)null : DateTime.Parse(d, CultureInfo.InvariantCulture).Day);
                db.CreateFunction("tsql_add", (object a, object b) => Add(a, b));
                if (created) Run(File.ReadAllText(schemaFile), new Dictionary<string, object>());
            }
        }

        public void Close() { db.Dispose(); }

        /// <summary>T-SQL's +: strings are joined, numbers added, and NULL gives NULL.</summary>
        static object Add(object a, object b)
        {
            if (a == null || b == null || a is DBNull || b is DBNull) return null;
            if (a is string || b is string)
            {
                double n;
                // A string and a number that does not parse are joined, so 'abc' + 1 gives 'abc1',
                // where SQL Server fails converting 'abc' to int. A parsable string is added as a
                // double, so '5' + 2 gives 7.0, where SQL Server gives the int 7.
                if (a is string && b is string || !double.TryParse((a as string ?? b as string), NumberStyles.Float, CultureInfo.InvariantCulture, out n))
                    return Convert.ToString(a, CultureInfo.InvariantCulture) + Convert.ToString(b, CultureInfo.InvariantCulture);
            }
            // Integer sums are 64-bit, so 2147483647 + 1 succeeds here, where SQL Server raises an
            // overflow for two int values.
            if (a is long && b is long) return (long)a + (long)b;
            return Convert.ToDouble(a, CultureInfo.InvariantCulture) + Convert.ToDouble(b, CultureInfo.InvariantCulture);
        }

        public void Execute(string sql) { Command(new Scope(null, new Dictionary<string, object>()), sql).ExecuteNonQuery(); }

        /// <summary>Runs a batch; variables are the values of sp_executesql's parameters.</summary>
        public List<Result> Run(string sql, Dictionary<string, object> variables)
        {
            IList<ParseError> errors;
            TSqlScript script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader(sql), out errors);
            // Every parse error is reported as number 102, where SQL Server also uses other
            // numbers, such as 156 for a syntax error near a keyword.
            if (errors.Count > 0) throw new SqlError(102, "Incorrect syntax near line " + errors[0].Line + ": " + errors[0].Message);
            List<Result> results = new List<Result>();
            Scope scope = new Scope(script.ScriptTokenStream, variables);
            foreach (TSqlBatch batch in script.Batches)
                foreach (TSqlStatement statement in batch.Statements)
                    Exec(statement, scope, results);
            return results;
        }

        void Exec(TSqlStatement statement, Scope scope, List<Result> results)
        {
            switch (statement)
            {
                case IfStatement s:
                    if (Convert.ToInt64(Query("SELECT CASE WHEN " + scope.Emit(s.Predicate) + " THEN 1 ELSE 0 END", scope).Rows[0][0]) == 1)
                        Exec(s.ThenStatement, scope, results);
                    else if (s.ElseStatement != null)
                        Exec(s.ElseStatement, scope, results);
                    break;
                case BeginEndBlockStatement s:
                    foreach (TSqlStatement inner in s.StatementList.Statements) Exec(inner, scope, results);
                    break;
                case ExecuteStatement s:
                    ExecProcedure(s.ExecuteSpecification.ExecutableEntity, scope, results);
                    break;
                case CreateProcedureStatement s:
                    // A procedure name that is already defined is replaced here, where SQL Server
                    // fails with error 2714.
                    procedures[s.ProcedureReference.Name.BaseIdentifier.Value] = (s, scope.Tokens);
                    break;
                case CreateTableStatement s:
                    // Only column names, bare type names, IDENTITY and DEFAULT carry over. NOT
                    // NULL, keys and lengths are dropped, so nvarchar(50) becomes nvarchar, and
                    // IDENTITY(100, 5) still counts from 1 by 1.
                    Command(scope, "CREATE TABLE " + scope.Emit(s.SchemaObjectName) + " (" + string.Join(", ", s.Definition.ColumnDefinitions.Select(c =>
                        scope.Emit(c.ColumnIdentifier) + (c.IdentityOptions != null ? " INTEGER PRIMARY KEY AUTOINCREMENT" : " " + c.DataType.Name.BaseIdentifier.Value)
                        + (c.DefaultConstraint != null ? " DEFAULT (" + scope.Emit(c.DefaultConstraint.Expression) + ")" : ""))) + ")").ExecuteNonQuery();
                    break;
                // SET options, SET NOCOUNT ON among them, have no effect here, so row counts still
                // come back.
                case PredicateSetStatement _:
                    break;
                case SelectStatement s:
                    results.Add(Query(scope.Emit(s), scope));
                    break;
                default:
                    results.Add(new Result { Count = Command(scope, scope.Emit(statement)).ExecuteNonQuery() });
                    break;
            }
        }

        void ExecProcedure(ExecutableEntity entity, Scope scope, List<Result> results)
        {
            string name = ((ExecutableProcedureReference)entity).ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value;
            (CreateProcedureStatement, IList<TSqlParserToken>) procedure;
            if (!procedures.TryGetValue(name, out procedure)) throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
            IList<ProcedureParameter> parameters = procedure.Item1.Parameters;
            Dictionary<string, object> variables = new Dictionary<string, object>();
            for (int i = 0; i < parameters.Count; i++)
            {
                // Arguments match by position only, even when they are named, where SQL Server
                // matches by name. A missing argument without a default becomes NULL instead of
                // raising error 201.
                ExecuteParameter given = i < entity.Parameters.Count ? entity.Parameters[i] : null;
                ScalarExpression value = given != null ? given.ParameterValue : parameters[i].Value;
                variables[parameters[i].VariableName.Value] = value == null ? null : Query("SELECT " + scope.Emit(value), scope).Rows[0][0];
            }
            Scope body = new Scope(procedure.Item2, variables);
            foreach (TSqlStatement statement in procedure.Item1.StatementList.Statements) Exec(statement, body, results);
        }

        SqliteCommand Command(Scope scope, string text)
        {
            SqliteCommand command = db.CreateCommand();
            command.CommandText = text;
            foreach (KeyValuePair<string, object> variable in scope.Variables)
                command.Parameters.AddWithValue(variable.Key, variable.Value ?? DBNull.Value);
            return command;
        }

        Result Query(string text, Scope scope)
        {
            Result result = new Result();
            using (SqliteDataReader reader = Command(scope, text).ExecuteReader())
            {
                result.Names = new string[reader.FieldCount];
                result.DeclaredTypes = new string[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    result.Names[i] = reader.GetName(i);
                    result.DeclaredTypes[i] = reader.GetDataTypeName(i);
                }
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    result.Rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                }
            }
            result.Count = result.Rows.Count;
            return result;
        }

        /// <summary>
        /// A statement's token stream and variables. Emit writes a fragment out as SQLite text,
        /// replacing the T-SQL forms that SQLite does not have.
        /// </summary>
        sealed class Scope
        {
            public readonly IList<TSqlParserToken> Tokens;
            public readonly Dictionary<string, object> Variables;

            public Scope(IList<TSqlParserToken> tokens, Dictionary<string, object> variables)
            {
                Tokens = tokens;
                Variables = variables;
            }

            public string Emit(TSqlFragment fragment)
            {
                Rewriter rewriter = new Rewriter(this);
                fragment.Accept(rewriter);
                return rewriter.Emit(Start(fragment), fragment.LastTokenIndex);
            }

            /// <summary>A fragment's first token; ScriptDom leaves EXISTS out of an EXISTS predicate.</summary>
            public int Start(TSqlFragment fragment)
            {
                int first = fragment.FirstTokenIndex;
                if (fragment is ExistsPredicate)
                    while (Tokens[--first].TokenType != TSqlTokenType.Exists) { }
                return first;
            }
        }

        sealed class Rewriter : TSqlFragmentVisitor
        {
            static readonly Dictionary<string, string> Functions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "isnull", "ifnull" }, { "getdate", "tsql_getdate" },
            };
            readonly Scope scope;
            readonly Dictionary<int, List<(int End, Func<string> Text)>> replacements = new Dictionary<int, List<(int, Func<string>)>>();
            readonly Dictionary<int, string> suffixes = new Dictionary<int, string>();

            public Rewriter(Scope scope) { this.scope = scope; }

            void Replace(TSqlFragment fragment, Func<string> text) { Replace(fragment.FirstTokenIndex, fragment.LastTokenIndex, text); }

            void Replace(int first, int last, Func<string> text)
            {
                List<(int, Func<string>)> list;
                if (!replacements.TryGetValue(first, out list)) replacements[first] = list = new List<(int, Func<string>)>();
                list.Add((last, text));
            }

            string Emit(TSqlFragment fragment) { return Emit(fragment.FirstTokenIndex, fragment.LastTokenIndex); }

            public string Emit(int first, int last)
            {
                StringBuilder text = new StringBuilder();
                for (int i = first; i <= last; i++)
                {
                    List<(int End, Func<string> Text)> list;
                    var replacement = replacements.TryGetValue(i, out list) ? list.Where(r => r.End <= last).OrderByDescending(r => r.End).FirstOrDefault() : default;
                    if (replacement.Text != null)
                    {
                        text.Append(' ').Append(replacement.Text()).Append(' ');
                        i = replacement.End;
                    }
                    else
                    {
                        TSqlParserToken token = scope.Tokens[i];
                        if (token.TokenType == TSqlTokenType.WhiteSpace || token.TokenType == TSqlTokenType.SingleLineComment || token.TokenType == TSqlTokenType.MultilineComment)
                            text.Append(' ');
                        else if (token.TokenType == TSqlTokenType.UnicodeStringLiteral)
                            text.Append(token.Text.Substring(1));
                        else
                            text.Append(token.Text);
                    }
                    string suffix;
                    if (suffixes.TryGetValue(i, out suffix)) text.Append(suffix);
                }
                return text.ToString();
            }

            public override void Visit(FunctionCall node)
            {
                string name;
                if (node.CallTarget == null && Functions.TryGetValue(node.FunctionName.Value, out name)) Replace(node.FunctionName, () => name);
            }

            public override void Visit(LeftFunctionCall node) { Replace(node.FirstTokenIndex, node.FirstTokenIndex, () => "tsql_left"); }

            public override void Visit(RightFunctionCall node) { Replace(node.FirstTokenIndex, node.FirstTokenIndex, () => "tsql_right"); }

            public override void Visit(ConvertCall node)
            {
                // Dates are kept as 'yyyy-mm-dd hh:mi:ss', which is already styles 20 and 120.
                SqlDataTypeReference type = node.DataType as SqlDataTypeReference;
                // The style argument is not read, so CONVERT(varchar(10), d, 101) gives yyyy-mm-dd
                // here, where SQL Server gives mm/dd/yyyy.
                if (type != null && type.Parameters.Count == 1 && type.Name.BaseIdentifier.Value.ToLowerInvariant().Contains("char"))
                    Replace(node, () => "substr(CAST(" + Emit(node.Parameter) + " AS TEXT), 1, " + type.Parameters[0].Value + ")");
                else
                    Replace(node, () => "CAST(" + Emit(node.Parameter) + " AS " + Emit(node.DataType) + ")");
            }

            public override void Visit(BinaryExpression node)
            {
                if (node.BinaryExpressionType == BinaryExpressionType.Add)
                    Replace(node, () => "tsql_add(" + Emit(node.FirstExpression) + ", " + Emit(node.SecondExpression) + ")");
            }

            public override void Visit(ExistsPredicate node)
            {
                Replace(scope.Start(node), node.LastTokenIndex, () => "EXISTS " + Emit(node.FirstTokenIndex, node.LastTokenIndex));
            }

            public override void Visit(GlobalVariableExpression node)
            {
                // last_insert_rowid() gives 0 before any insert on the connection, where
                // @@IDENTITY is NULL.
                if (node.Name.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase)) Replace(node, () => "last_insert_rowid()");
            }

            public override void Visit(SchemaObjectName node)
            {
                // The schema part is dropped, so dbo.T and sales.T name the same table here.
                if (node.SchemaIdentifier != null) Replace(node, () => Emit(node.BaseIdentifier));
            }

            public override void Visit(QuerySpecification node)
            {
                if (node.TopRowFilter == null) return;
                Replace(node.TopRowFilter, () => "");
                // PERCENT and WITH TIES are not read, so TOP 10 PERCENT returns ten rows here.
                suffixes[node.LastTokenIndex] = " LIMIT " + Emit(node.TopRowFilter.Expression);
            }
        }
    }
}
