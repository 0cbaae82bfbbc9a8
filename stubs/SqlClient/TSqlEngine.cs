// Part of the System.Data.SqlClient stand-in: runs a T-SQL batch on SQLite with SQL Server's meaning.
// ScriptDom parses the batch into statements; IF branches and stored procedures run here, and every
// other statement is rewritten into SQLite's forms and handed to SQLite.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Stubs.Common;

namespace System.Data.SqlClient
{
    internal sealed class TSqlEngine
    {
        private const string Procedures = "__procedures";
        private readonly SqliteConnection connection;
        private readonly BridgeTransaction transaction;
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Batch batch = new Batch();

        internal TSqlEngine(SqliteConnection connection, BridgeTransaction transaction)
        {
            this.connection = connection;
            this.transaction = transaction;
        }

        /// <summary>The catalogue a new connection needs: the procedure table and sysobjects.</summary>
        internal static void Prepare(SqliteConnection connection)
        {
            BridgeConnection.Exec(connection, "CREATE TABLE IF NOT EXISTS " + Procedures + " (name nvarchar PRIMARY KEY COLLATE NOCASE, body ntext)");
            // Only tables, views and procedures appear here, as xtype U, V and P, while SQL
            // Server's sysobjects also lists keys, triggers, functions and other objects.
            BridgeConnection.Exec(connection, "CREATE TEMP VIEW IF NOT EXISTS sysobjects AS"
                + " SELECT name COLLATE NOCASE AS name, CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' ELSE 'X' END AS xtype"
                + " FROM main.sqlite_master WHERE type IN ('table', 'view')"
                + " UNION ALL SELECT name, 'P' FROM main." + Procedures);
        }

        internal Batch Execute(string text, CommandType type, DbParameterCollection parameters)
        {
            if (type == CommandType.StoredProcedure)
            {
                CallProcedure(text, parameters);
            }
            else
            {
                foreach (TSqlStatement statement in Parse(text))
                {
                    Exec(statement, parameters);
                }
            }
            return batch;
        }

        private static IEnumerable<TSqlStatement> Parse(string text)
        {
            IList<ParseError> errors;
            var script = (TSqlScript)new TSql170Parser(true).Parse(new StringReader(text), out errors);
            if (errors.Count > 0) throw new SqlException("Incorrect syntax: " + errors[0].Message + " (line " + errors[0].Line + ")", 102);
            // Every batch is run, GO separators included, where SqlCommand itself rejects GO as
            // incorrect syntax.
            return script.Batches.SelectMany(b => b.Statements);
        }

        private void CallProcedure(string name, DbParameterCollection parameters)
        {
            object body = Scalar("SELECT body FROM " + Procedures + " WHERE name = @name", new Dictionary<string, object> { { "@name", name } });
            if (body == null) throw new SqlException("Could not find stored procedure '" + name + "'.", 2812);
            var procedure = (CreateProcedureStatement)Parse((string)body).Single();
            foreach (ProcedureParameter parameter in procedure.Parameters)
            {
                string variable = parameter.VariableName.Value;
                int given = parameters.IndexOf(variable);
                // A parameter with a default value must still be supplied here, while SQL Server
                // uses the default when the caller leaves it out.
                if (given >= 0) variables[variable] = parameters[given].Value;
                else throw new SqlException("Procedure or function '" + name + "' expects parameter '" + variable + "', which was not supplied.", 201);
            }
            foreach (TSqlStatement statement in procedure.StatementList.Statements)
            {
                Exec(statement, null);
            }
        }

        private void Exec(TSqlStatement statement, DbParameterCollection parameters)
        {
            switch (statement)
            {
                case IfStatement test:
                    if (Convert.ToInt64(Evaluate(test.Predicate, parameters)) == 1)
                        Exec(test.ThenStatement, parameters);
                    else if (test.ElseStatement != null)
                        Exec(test.ElseStatement, parameters);
                    break;
                case BeginEndBlockStatement block:
                    foreach (TSqlStatement inner in block.StatementList.Statements) Exec(inner, parameters);
                    break;
                case CreateProcedureStatement create:
                    string text = create.ScriptTokenStream.Skip(create.FirstTokenIndex).Take(create.LastTokenIndex - create.FirstTokenIndex + 1)
                        .Aggregate(new StringBuilder(), (sb, t) => sb.Append(t.Text)).ToString();
                    Run("INSERT INTO " + Procedures + " (name, body) VALUES (@name, @body)",
                        new Dictionary<string, object> { { "@name", create.ProcedureReference.Name.BaseIdentifier.Value }, { "@body", text } }, false);
                    break;
                case DropProcedureStatement drop:
                    foreach (SchemaObjectName name in drop.Objects)
                        Run("DELETE FROM " + Procedures + " WHERE name = @name", new Dictionary<string, object> { { "@name", name.BaseIdentifier.Value } }, false);
                    break;
                case CreateTableStatement table:
                    Run(CreateTable(table), null, false);
                    break;
                // SET IDENTITY_INSERT has no effect here; SQLite's autoincrement key takes an
                // explicit value whatever the setting, while SQL Server refuses one unless the
                // setting is ON.
                case SetIdentityInsertStatement _:
                    break;
                case SelectStatement select:
                    Query(Translate(select, parameters, out var bound), bound);
                    break;
                case UpdateStatement update when update.UpdateSpecification.FromClause != null:
                    Run(UpdateFrom(update.UpdateSpecification, parameters, out bound), bound, true);
                    break;
                case DeleteStatement delete when delete.DeleteSpecification.FromClause != null:
                    Run(DeleteFrom(delete.DeleteSpecification, parameters, out bound), bound, true);
                    break;
                default:
                    bool counts = statement is InsertStatement || statement is UpdateStatement || statement is DeleteStatement;
                    Run(Translate(statement, parameters, out bound), bound, counts);
                    break;
            }
        }

        /// <summary>Whether an IF predicate holds: 1 or 0.</summary>
        private object Evaluate(BooleanExpression predicate, DbParameterCollection parameters)
        {
            var bound = new Dictionary<string, object>();
            string sql = "SELECT CASE WHEN " + Translate(predicate, parameters, bound) + " THEN 1 ELSE 0 END";
            return Scalar(sql, bound);
        }

        private object Scalar(string sql, Dictionary<string, object> bound)
        {
            using (SqliteCommand command = Command(sql, bound, false))
            {
                object value = command.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        private void Query(string sql, Dictionary<string, object> bound)
        {
            using (SqliteCommand command = Command(sql, bound, false))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                batch.Sets.Add(ResultSet.Read(reader));
            }
        }

        private void Run(string sql, Dictionary<string, object> bound, bool counts)
        {
            using (SqliteCommand command = Command(sql, bound, true))
            {
                int rows = command.ExecuteNonQuery();
                if (counts) batch.Affected(rows);
            }
        }

        private SqliteCommand Command(string sql, Dictionary<string, object> bound, bool writes)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction == null ? null : writes ? transaction.ForWrite() : transaction.Started;
            if (bound != null)
            {
                foreach (KeyValuePair<string, object> pair in bound)
                    command.Parameters.AddWithValue(pair.Key, ResultSet.ToSqlite(pair.Value));
            }
            return command;
        }

        /// <summary>The value of a variable the statement names: a procedure's parameter, else the command's.</summary>
        private object Bind(string variable, DbParameterCollection parameters)
        {
            object value;
            if (variables.TryGetValue(variable, out value)) return value;
            int index = parameters == null ? -1 : parameters.IndexOf(variable);
            if (index < 0) throw new SqlException("Must declare the scalar variable \"" + variable + "\".", 137);
            value = parameters[index].Value;
            if (value == null)
                throw new SqlException("The parameterized query expects the parameter '" + variable + "', which was not supplied.", 8178);
            return value;
        }

        private string Translate(TSqlFragment fragment, DbParameterCollection parameters, out Dictionary<string, object> bound)
        {
            bound = new Dictionary<string, object>();
            return Translate(fragment, parameters, bound);
        }

        private string Translate(TSqlFragment fragment, DbParameterCollection parameters, Dictionary<string, object> bound)
        {
            var rewriter = new Rewriter(fragment.ScriptTokenStream, this, parameters, bound);
            fragment.Accept(rewriter);
            string text = rewriter.Emit(fragment.FirstTokenIndex, fragment.LastTokenIndex);
            // ScriptDom starts an EXISTS predicate at its parenthesis.
            bool exists = fragment is ExistsPredicate && fragment.ScriptTokenStream[fragment.FirstTokenIndex].TokenType != TSqlTokenType.Exists;
            return exists ? "EXISTS " + text : text;
        }

        /// <summary>UPDATE t SET ... FROM ...: each new value is read from the FROM rows that match the target row.</summary>
        private string UpdateFrom(UpdateSpecification update, DbParameterCollection parameters, out Dictionary<string, object> bound)
        {
            bound = new Dictionary<string, object>();
            string from, where;
            NamedTableReference source;
            string target = Target(update.Target, update.FromClause, update.WhereClause, parameters, bound, out from, out where, out source);
            string match = source == null ? where : Join(where, "\"" + Name(source) + "\".rowid = __target.rowid");
            var sets = new List<string>();
            foreach (AssignmentSetClause set in update.SetClauses.Cast<AssignmentSetClause>())
            {
                string column = set.Column.MultiPartIdentifier.Identifiers.Last().Value;
                sets.Add("\"" + column + "\" = (SELECT " + Translate(set.NewValue, parameters, bound) + " " + from + Where(match) + ")");
            }
            return "UPDATE " + target + " SET " + string.Join(", ", sets) + Filter(source, from, where);
        }

        /// <summary>DELETE t FROM ...: removes the target rows that the FROM rows match.</summary>
        private string DeleteFrom(DeleteSpecification delete, DbParameterCollection parameters, out Dictionary<string, object> bound)
        {
            bound = new Dictionary<string, object>();
            string from, where;
            NamedTableReference source;
            string target = Target(delete.Target, delete.FromClause, delete.WhereClause, parameters, bound, out from, out where, out source);
            return "DELETE FROM " + target + Filter(source, from, where);
        }

        /// <summary>
        /// What UPDATE and DELETE with a FROM clause share: the FROM and WHERE texts, the FROM table
        /// the target names (null when it names none), and the target table as SQLite's statement names it.
        /// </summary>
        private string Target(TableReference targetReference, FromClause fromClause, WhereClause whereClause, DbParameterCollection parameters,
            Dictionary<string, object> bound, out string from, out string where, out NamedTableReference source)
        {
            var target = (NamedTableReference)targetReference;
            from = Translate(fromClause, parameters, bound);
            where = whereClause == null ? null : Translate(whereClause.SearchCondition, parameters, bound);
            source = FindSource(fromClause, target);
            string table = source == null ? Name(target) : source.SchemaObject.BaseIdentifier.Value;
            return "\"" + table + "\"" + (source == null ? "" : " AS __target");
        }

        private static string Filter(NamedTableReference source, string from, string where)
        {
            if (source == null) return " WHERE EXISTS (SELECT 1 " + from + Where(where) + ")";
            return " WHERE __target.rowid IN (SELECT \"" + Name(source) + "\".rowid " + from + Where(where) + ")";
        }

        private static string Where(string condition) { return condition == null ? "" : " WHERE " + condition; }
        private static string Join(string left, string right) { return left == null ? right : "(" + left + ") AND " + right; }

        /// <summary>The name a table is known by in its query: its alias, else its own name.</summary>
        private static string Name(NamedTableReference table)
        {
            return table.Alias != null ? table.Alias.Value : table.SchemaObject.BaseIdentifier.Value;
        }

        /// <summary>The table in FROM that the UPDATE or DELETE target names, by alias or by table name.</summary>
        private static NamedTableReference FindSource(FromClause from, NamedTableReference target)
        {
            string name = target.SchemaObject.BaseIdentifier.Value;
            var tables = new List<NamedTableReference>();
            var stack = new Stack<TableReference>(from.TableReferences);
            while (stack.Count > 0)
            {
                TableReference reference = stack.Pop();
                if (reference is NamedTableReference) tables.Add((NamedTableReference)reference);
                if (reference is JoinTableReference)
                {
                    stack.Push(((JoinTableReference)reference).FirstTableReference);
                    stack.Push(((JoinTableReference)reference).SecondTableReference);
                }
            }
            // As in SQL Server: the reference with that alias, else the table's only reference,
            // else its one reference without an alias.
            NamedTableReference aliased = tables.FirstOrDefault(t => t.Alias != null && string.Equals(t.Alias.Value, name, StringComparison.OrdinalIgnoreCase));
            List<NamedTableReference> named = tables.Where(t => string.Equals(t.SchemaObject.BaseIdentifier.Value, name, StringComparison.OrdinalIgnoreCase)).ToList();
            return aliased ?? (named.Count == 1 ? named[0] : named.FirstOrDefault(t => t.Alias == null));
        }

        /// <summary>
        /// CREATE TABLE in SQLite's forms: an identity key becomes SQLite's autoincrement key, text
        /// compares without case, and a date column compares text with it as dates.
        /// </summary>
        private string CreateTable(CreateTableStatement table)
        {
            var parts = new List<string>();
            foreach (ColumnDefinition column in table.Definition.ColumnDefinitions)
            {
                var sb = new StringBuilder("\"" + column.ColumnIdentifier.Value + "\" ");
                if (column.IdentityOptions != null)
                {
                    // The identity's seed and increment are not read: keys start at 1 and step by
                    // 1 whatever IDENTITY(seed, increment) says.
                    parts.Add(sb.Append("INTEGER PRIMARY KEY AUTOINCREMENT").ToString());
                    continue;
                }
                var type = (SqlDataTypeReference)column.DataType;
                sb.Append(type.SqlDataTypeOption.ToString().ToLowerInvariant());
                // SQLite keeps a declared length only as part of the type name and doesn't enforce
                // it, so a value longer than varchar(n) is stored whole where SQL Server refuses
                // it.
                if (type.Parameters.Count > 0 && type.Parameters.All(p => p is IntegerLiteral))
                    sb.Append("(" + string.Join(",", type.Parameters.Select(p => p.Value)) + ")");
                switch (type.SqlDataTypeOption)
                {
                    case SqlDataTypeOption.Char: case SqlDataTypeOption.NChar: case SqlDataTypeOption.VarChar:
                    case SqlDataTypeOption.NVarChar: case SqlDataTypeOption.Text: case SqlDataTypeOption.NText:
                        // SQLite's NOCASE folds only ASCII letters, so accented letters still
                        // compare by case, unlike a case-insensitive SQL Server collation.
                        sb.Append(" COLLATE NOCASE");
                        break;
                    case SqlDataTypeOption.DateTime: case SqlDataTypeOption.SmallDateTime:
                    case SqlDataTypeOption.DateTime2: case SqlDataTypeOption.Date:
                        sb.Append(" COLLATE " + Functions.DateCollation);
                        break;
                }
                // Only NOT NULL, PRIMARY KEY and UNIQUE are kept from a column; its CHECK and
                // FOREIGN KEY constraints are dropped, so SQLite does not enforce them.
                foreach (ConstraintDefinition constraint in column.Constraints)
                {
                    if (constraint is NullableConstraintDefinition && !((NullableConstraintDefinition)constraint).Nullable) sb.Append(" NOT NULL");
                    if (constraint is UniqueConstraintDefinition) sb.Append(((UniqueConstraintDefinition)constraint).IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE");
                }
                if (column.DefaultConstraint != null)
                    sb.Append(" DEFAULT (" + Translate(column.DefaultConstraint.Expression, null, new Dictionary<string, object>()) + ")");
                parts.Add(sb.ToString());
            }
            // Table-level CHECK and FOREIGN KEY constraints are dropped as well.
            foreach (UniqueConstraintDefinition constraint in table.Definition.TableConstraints.OfType<UniqueConstraintDefinition>())
            {
                parts.Add((constraint.IsPrimaryKey ? "PRIMARY KEY (" : "UNIQUE (")
                    + string.Join(", ", constraint.Columns.Select(c => "\"" + c.Column.MultiPartIdentifier.Identifiers.Last().Value + "\"")) + ")");
            }
            return "CREATE TABLE \"" + table.SchemaObjectName.BaseIdentifier.Value + "\" (" + string.Join(", ", parts) + ")";
        }

        /// <summary>
        /// Rewrites a fragment token by token: [name] quoting, N'' literals, variables bound as
        /// parameters, @@IDENTITY, ISNULL; and by the statement's shape: TOP N as LIMIT N, + as
        /// tsql_add (which joins strings or adds numbers as SQL Server does), alias = expr, date
        /// parts, DELETE without FROM, and dbo. prefixes.
        /// </summary>
        private sealed class Rewriter : TSqlFragmentVisitor
        {
            private readonly IList<TSqlParserToken> tokens;
            private readonly TSqlEngine engine;
            private readonly DbParameterCollection parameters;
            private readonly Dictionary<string, object> bound;
            private readonly Dictionary<int, List<string>> before = new Dictionary<int, List<string>>();
            private readonly Dictionary<int, List<string>> after = new Dictionary<int, List<string>>();
            private readonly Dictionary<int, string> replaced = new Dictionary<int, string>();

            internal Rewriter(IList<TSqlParserToken> tokens, TSqlEngine engine, DbParameterCollection parameters, Dictionary<string, object> bound)
            {
                this.tokens = tokens;
                this.engine = engine;
                this.parameters = parameters;
                this.bound = bound;
            }

            private void Before(int index, string text) { Add(before, index, text, false); }
            private void After(int index, string text) { Add(after, index, text, true); }
            private void Remove(int first, int last) { for (int i = first; i <= last; i++) replaced[i] = ""; }

            private static void Add(Dictionary<int, List<string>> edits, int index, string text, bool innerFirst)
            {
                List<string> list;
                if (!edits.TryGetValue(index, out list)) edits[index] = list = new List<string>();
                // Outer fragments are visited first: their opening text goes first and closing text last.
                if (innerFirst) list.Insert(0, text); else list.Add(text);
            }

            public override void Visit(QuerySpecification node)
            {
                if (node.TopRowFilter == null) return;
                // PERCENT and WITH TIES are not read, so TOP 10 PERCENT gives 10 rows here.
                string limit = engine.Translate(node.TopRowFilter.Expression, parameters, bound);
                Remove(node.TopRowFilter.FirstTokenIndex, node.TopRowFilter.LastTokenIndex);
                After(node.LastTokenIndex, " LIMIT " + limit);
            }

            public override void Visit(BinaryQueryExpression node)
            {
                // SQLite takes no parentheses around the members of a UNION.
                foreach (QueryExpression side in new[] { node.FirstQueryExpression, node.SecondQueryExpression })
                {
                    if (side is QueryParenthesisExpression)
                    {
                        replaced[side.FirstTokenIndex] = "";
                        replaced[side.LastTokenIndex] = "";
                    }
                }
            }

            public override void Visit(BinaryExpression node)
            {
                if (node.BinaryExpressionType != BinaryExpressionType.Add) return;
                for (int i = node.FirstExpression.LastTokenIndex + 1; i < node.SecondExpression.FirstTokenIndex; i++)
                {
                    if (tokens[i].TokenType == TSqlTokenType.Plus) replaced[i] = ",";
                }
                Before(node.FirstTokenIndex, "tsql_add(");
                After(node.LastTokenIndex, ")");
            }

            public override void Visit(SelectScalarExpression node)
            {
                if (node.ColumnName == null || node.ColumnName.FirstTokenIndex > node.Expression.FirstTokenIndex) return;
                string alias = node.ColumnName.Identifier != null ? node.ColumnName.Identifier.Value : node.ColumnName.Value;
                Remove(node.ColumnName.FirstTokenIndex, node.Expression.FirstTokenIndex - 1);
                After(node.Expression.LastTokenIndex, " AS \"" + alias + "\"");
            }

            public override void Visit(FunctionCall node)
            {
                string name = node.FunctionName.Value.ToLowerInvariant();
                if (name == "isnull") replaced[node.FunctionName.FirstTokenIndex] = "ifnull";
                // The date part of DATEADD is a bare word, which the SQLite function takes as text.
                if (name == "dateadd" && node.Parameters.Count > 0 && !(node.Parameters[0] is StringLiteral))
                {
                    replaced[node.Parameters[0].FirstTokenIndex] = "'" + tokens[node.Parameters[0].FirstTokenIndex].Text + "'";
                }
            }

            public override void Visit(DeleteSpecification node)
            {
                int next = node.FirstTokenIndex + 1;
                while (tokens[next].TokenType == TSqlTokenType.WhiteSpace) next++;
                if (tokens[next].TokenType != TSqlTokenType.From) Before(node.Target.FirstTokenIndex, "FROM ");
            }

            public override void Visit(SchemaObjectName node)
            {
                // Any schema prefix is cut, not only dbo., so names that differ only by schema
                // reach the same SQLite table.
                if (node.BaseIdentifier != null && node.Identifiers.Count > 1)
                    Remove(node.FirstTokenIndex, node.BaseIdentifier.FirstTokenIndex - 1);
            }

            internal string Emit(int first, int last)
            {
                var sb = new StringBuilder();
                for (int i = first; i <= last; i++)
                {
                    List<string> edits;
                    if (before.TryGetValue(i, out edits)) edits.ForEach(e => sb.Append(e));
                    string text;
                    if (!replaced.TryGetValue(i, out text)) text = Token(tokens[i]);
                    // T-SQL ends a number where a word starts ("2and"); SQLite needs a space there.
                    if (text.Length > 0 && sb.Length > 0 && IsWord(sb[sb.Length - 1]) && IsWord(text[0])) sb.Append(' ');
                    sb.Append(text);
                    if (after.TryGetValue(i, out edits)) edits.ForEach(e => sb.Append(e));
                }
                return sb.ToString();
            }

            private static bool IsWord(char c) { return char.IsLetterOrDigit(c) || c == '_'; }

            private string Token(TSqlParserToken token)
            {
                string text = token.Text;
                switch (token.TokenType)
                {
                    case TSqlTokenType.QuotedIdentifier:
                        if (text.StartsWith("[")) return "\"" + text.Substring(1, text.Length - 2).Replace("]]", "]").Replace("\"", "\"\"") + "\"";
                        return text;
                    case TSqlTokenType.UnicodeStringLiteral:
                        return text.Substring(1);
                    case TSqlTokenType.SingleLineComment:
                    case TSqlTokenType.MultilineComment:
                        return " ";
                    case TSqlTokenType.Variable:
                        if (text.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase)) return "last_insert_rowid()";
                        // SQLite's changes() counts only rows changed by the last INSERT, UPDATE
                        // or DELETE, while @@ROWCOUNT also counts the rows a SELECT returned.
                        if (text.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase)) return "changes()";
                        string name = "@" + BridgeParameterCollection.Bare(text);
                        if (!bound.ContainsKey(name)) bound[name] = engine.Bind(text, parameters);
                        return name;
                    default:
                        return text;
                }
            }
        }
    }
}
