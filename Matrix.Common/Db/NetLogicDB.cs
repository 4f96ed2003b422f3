using System;
using System.Collections.Generic;
using System.Linq;
using static Matrix.Common.Db.DbSchema;

namespace Matrix.Common.Db
{
    /// <summary>The stored NetLogic equations; an equation is known by its name.</summary>
    public interface INetLogicDB
    {
        /// <summary>The equations in the order they were written, each with its outputs in sequence.</summary>
        IEnumerable<NetLogicEquation> GetEquations();

        NetLogicEquation Write(NetLogicEquation equation);

        /// <summary>Deletes every equation of that name, and its outputs.</summary>
        void DeleteEquation(string name);
    }

    /// <summary>The NetLogic formulas database (Formulas.mdb).</summary>
    public sealed class NetLogicDB : INetLogicDB
    {
        public NetLogicDB(string filePath)
        {
            Database = new DaoDatabase(filePath, DatabasePassword);
        }

        /// <summary>The formulas database takes the system database's configured password.</summary>
        public static string DatabasePassword => MatrixDb.MatDBPwd;

        private DaoDatabase Database { get; }

        /// <summary>Makes an empty formulas file (the template Formulas.mdb), or adds the tables and fields that it lacks.</summary>
        public static void Create(string filePath)
        {
            using (var database = new DaoDatabase(filePath, null, false, true))
            {
                Apply(database, new[]
                {
                    Table("Conditions", Text("ConditionName"), Memo("Condition"), YesNo("Enabled"), Memo("Comment")),
                    Table("Output", Text("ConditionName"), Long("Network"), Text("Node"), Text("Device"), YesNo("Tracking"), Long("Action"), Long("SequenceNumber"))
                });
            }
        }

        public IEnumerable<NetLogicEquation> GetEquations()
        {
            return Use(() =>
            {
                List<T> Read<T>(Func<IRecordset, T> read, string sql)
                {
                    using (var rs = Database.Query(sql))
                    {
                        return rs.Select(read).ToList();
                    }
                }

                var outputs = Read(rs => new NetLogicOutput((string)rs["ConditionName"], (int)rs["Network"], (string)rs["Node"], (string)rs["Device"],
                    (bool)rs["Tracking"], (int)rs["Action"], (int)rs["SequenceNumber"]), "SELECT * FROM [Output] ORDER BY [SequenceNumber]").ToLookup(o => o.EquationName);
                var equations = Read(rs => new NetLogicEquation((string)rs["ConditionName"], (string)rs["Condition"], (bool)rs["Enabled"], (string)rs["Comment"]),
                    "SELECT * FROM [Conditions] ORDER BY rowid");
                foreach (var equation in equations)
                {
                    equation.Outputs.AddRange(outputs[equation.Name]);
                }
                return equations;
            });
        }

        public NetLogicEquation Write(NetLogicEquation equation)
        {
            return Use(() =>
            {
                Database.ExecuteNonQuery("INSERT INTO [Conditions] ([ConditionName], [Condition], [Enabled], [Comment]) VALUES (@p0, @p1, @p2, @p3)",
                    equation.Name, equation.Condition, equation.IsEnabled, equation.Comment);
                foreach (var o in equation.Outputs)
                {
                    Database.ExecuteNonQuery("INSERT INTO [Output] ([ConditionName], [Network], [Node], [Device], [Tracking], [Action], [SequenceNumber]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                        equation.Name, o.Network, o.Node, o.Device, o.IsTracking, o.Action, o.SequenceNumber);
                }
                return equation;
            });
        }

        public void DeleteEquation(string name)
        {
            Use(() =>
            {
                Database.ExecuteNonQuery("DELETE FROM [Output] WHERE [ConditionName] = @p0", name);
                return Database.ExecuteNonQuery("DELETE FROM [Conditions] WHERE [ConditionName] = @p0", name);
            });
        }

        private T Use<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            finally
            {
                Database.Close();
            }
        }
    }

    /// <summary>A NetLogic equation as stored: its condition is the equation text.</summary>
    public sealed class NetLogicEquation
    {
        public NetLogicEquation(string name, string condition, bool isEnabled, string comment)
        {
            Name = name;
            Condition = condition;
            IsEnabled = isEnabled;
            Comment = comment;
        }

        public string Name { get; }

        public string Condition { get; }

        public bool IsEnabled { get; }

        public string Comment { get; }

        public List<NetLogicOutput> Outputs { get; } = new List<NetLogicOutput>();
    }

    /// <summary>An output of an equation: the device it commands, the command (Action) and its place among the outputs.</summary>
    public sealed class NetLogicOutput
    {
        public NetLogicOutput(string equationName, int network, string node, string device, bool isTracking, int action, int sequenceNumber)
        {
            EquationName = equationName;
            Network = network;
            Node = node;
            Device = device;
            IsTracking = isTracking;
            Action = action;
            SequenceNumber = sequenceNumber;
        }

        public string EquationName { get; }

        public int Network { get; }

        public string Node { get; }

        public string Device { get; }

        /// <summary>Whether the output follows the equation back off: it is reversed when no other active equation holds it.</summary>
        public bool IsTracking { get; }

        public int Action { get; }

        public int SequenceNumber { get; }
    }
}
