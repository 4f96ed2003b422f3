/*
 * Upgrades the NetLogic database schema in one pass. It removes the ItemList table and drops fixed
 * sets of fields from the Conditions and Output tables. Each step first checks whether the table
 * or a marker field still exists, so running the upgrade again on an upgraded database changes
 * nothing.
 */
using Matrix.Common.Db;

namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicDatabaseV332Upgrade
    {
        /// <summary>Initializes a new instance of the <see cref="NetLogicDatabaseV332Upgrade"/> class.</summary>
        /// <param name="database">The database.</param>
        /// <param name="databaseDefinition">The database definition.</param>
        public NetLogicDatabaseV332Upgrade(IDatabase database, DaoDatabaseDefinition databaseDefinition)
        {
            Database = database;
            DatabaseDefinition = databaseDefinition;
        }

        private IDatabase Database { get; }

        private DaoDatabaseDefinition DatabaseDefinition { get; }

        /// <summary>Performs the upgrade.</summary>
        public void Upgrade()
        {
            // The database is opened for the whole upgrade, and the finally block closes it even
            // when a schema step throws.
            Database.Open();
            try
            {
                // The item list was fundamentally changing.
                if (DatabaseDefinition.HasTable("ItemList"))
                {
                    // All rows are deleted before the table itself is dropped.
                    Database.Execute("DELETE * FROM [ItemList]");
                    DatabaseDefinition.DropTable("ItemList");
                }
                
                // Fields dropped from Conditions. The first entry doubles as the marker that
                // decides whether this block runs at all.
                var condition = new[] {"ActivateTimer", "SecondsUntil", "Pulsed", "SecondsWhile", "SecondarySite", "SecondaryNode", "SecondaryInput", "SecondaryOutput", "Activate", "QNormal", "ConditionState", "Repeat"};

                // If the first listed field is present, all twelve fields are dropped. If it is
                // absent, none are touched, even if other listed fields still exist.
                if (DatabaseDefinition.HasField("Conditions", condition[0]))
                {
                    // Remove secondary references.
                    DatabaseDefinition.DropIndex("Conditions", "SecondarySite");
                    // These indexes are dropped before the loop below removes the fields they
                    // cover.
                    DatabaseDefinition.DropIndex("Conditions", "SecondaryNode");
                    DatabaseDefinition.DropIndex("Conditions", "SecondaryInput");

                    // Remove unmapped fields.
                    foreach (var field in condition)
                    {
                        DatabaseDefinition.DropField("Conditions", field);
                    }
                }

                // Fields dropped from Output, gated the same way by the presence of its first
                // entry.
                var output = new[] { "Activate", "Queue", "Interval", "QTracking", "Active", "OnNormal", "OutputType", "OutputNodeType" };

                if (DatabaseDefinition.HasField("Output", output[0]))
                {
                    foreach (var field in output)
                    {
                        DatabaseDefinition.DropField("Output", field);
                    }
                }
            }
            finally
            {
                // Always reached, so the database is not left open after a failure.
                Database.Close();
            }
        }
    }
}
