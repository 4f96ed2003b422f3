/*
 * Plain data classes that nest into one tree: an inventory holds buildings, each building holds
 * nodes, each node holds modules, and each module holds points, with only get/set properties and
 * no logic.
 */
using System.Collections.Generic;

namespace Matrix.ConfigurationTool.ViewModels
{
    public class Inventory
    {
        /// <summary>
        /// No initializer, so this and every other list here stays null until assigned; callers
        /// must check before iterating.
        /// </summary>
        public List<InventoryBuilding> buildings { get; set; }
    }

    public class InventoryBuilding
    {
        public int id { get; set; }
        public string name { get; set; }
        public List<InventoryNode> nodes { get; set; }
    }

    public class InventoryNode
    {
        public string nodeTypeDescription { get; set; }
        public int nodeAddress { get; set; }
        public int nodeType { get; set; }
        /// <summary>
        /// Holds InventoryModel items, the module level of the tree.
        /// </summary>
        public List<InventoryModel> modules { get; set; }
    }

    public class InventoryModel
    {
        public int moduleAddress { get; set; }
        public int moduleType { get; set; }
        public List<InventoryPoint> points { get; set; }
    }

    public class InventoryPoint
    {
        public int pointAddress { get; set; }
        public string pointLabel { get; set; }
        public string pointTypeDescription { get; set; }
        public int pointType { get; set; }
        public string pointFunction { get; set; }
        public string contactIdGroup { get; set; }
        public string contactIdPoint { get; set; }
        public int channelNumber { get; set; }
    }
}
