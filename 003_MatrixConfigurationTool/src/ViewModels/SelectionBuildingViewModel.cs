/*
 * Immutable records for choosing buildings: a schematic label tied to a building ID, and building
 * details holding floor count, basement count and description. Building details can be built from
 * the database type or a whole database list, and converted back to the database type.
 */
using System.Collections.Generic;
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class SelectionBuildingSchematics
    {
        public SelectionBuildingSchematics(int id, int buildingId, string schematicLabel )
        {
            this.ID = id;
            this.BuildingID = buildingId;
            this.SchematicLabel = schematicLabel;
        }

        public int ID { get; }
        
        public int BuildingID { get; }

        public string SchematicLabel { get; }
    }

    internal sealed class SelectionBuildingDetails
    {
        public SelectionBuildingDetails(int id, int floorCount, int basementCount, string description)
        {
            this.ID = id;
            this.FloorCount = floorCount;
            this.BasementCount = basementCount;
            this.Description = description;
        }

        public SelectionBuildingDetails(DbBuildingDetails buildingDetails)
        {
            this.ID = buildingDetails.ID;
            this.FloorCount = buildingDetails.FloorCount;
            this.BasementCount = buildingDetails.BasementCount;
            this.Description = buildingDetails.Description;
        }

        /// <summary>
        /// Copies each database entry in enumeration order; an empty list gives an empty result.
        /// </summary>
        public static List<SelectionBuildingDetails> CreateListFrom(BuildingDetailsMatrixDBList listOfDbBuildingDetails)
        {
            var listOfSelectionBuildingDetails = new List<SelectionBuildingDetails>();

            foreach (var details in listOfDbBuildingDetails)
            {
                listOfSelectionBuildingDetails.Add(new SelectionBuildingDetails(details));
            }

            return listOfSelectionBuildingDetails;
        }

        public int ID { get; }

        public int FloorCount { get; }

        public int BasementCount { get; }

        public string Description { get; }

        /// <summary>
        /// Builds a new DbBuildingDetails on every read, so changing the returned object does not
        /// alter this instance.
        /// </summary>
        public DbBuildingDetails DbBuildingDetails
        {
            get
            {
                return new DbBuildingDetails()
                {
                    ID = this.ID,
                    BasementCount = this.BasementCount,
                    FloorCount = this.FloorCount,
                    Description = this.Description
                };
            }
        }
    }
}
