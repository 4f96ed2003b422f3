/*
 * Edits one control profile: its name and, for every network and node known to the database,
 * whether the node belongs to the profile. All constructors end in the private one, which sets the
 * database, IsNew and the name. When an existing profile is loaded, node membership is read from
 * the database. Save inserts or updates the profile row, removes excluded nodes from existing
 * profiles, and adds every included node. Clone copies the network selections into a new, unsaved
 * profile under another name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
namespace Matrix.ConfigurationTool.ViewModels
{
	internal sealed class ControlProfileViewModel : ValidationBindableBase
	{
		public ControlProfileViewModel(ControlProfileDatabase database, DbControlProfile? model = null) : this(database, model?.Description, model == null)
		{
			Id = model?.ControlProfileKey ?? 0;
			Networks = (from network in Database.GetNetworksAndNodes() select new ControlProfileNetworkViewModel(network)).ToList();

            if (model != null)
			{
				// Only an existing profile has membership to read; a new profile starts with every
				// node left at its default.
				Networks.SelectMany(network => network.Nodes).ForEach(node => node.IsInProfile = Database.HasControlProfileNode(Id, node.Network.Id, node.Address));
			}

			// Each network's flag is derived from its nodes, so it is recomputed after the node
			// flags are set.
			Networks.ForEach(network => network.UpdateIsInProfile());
		}

		public ControlProfileViewModel(ControlProfileDatabase database, string name) : this(database, (DbControlProfile?) null)
		{
			// Replaces the name built by the chained constructor with one of the given name.
			Name = new RequiredTextViewModel(name, OnChange);
		}

		private ControlProfileViewModel(ControlProfileViewModel clone, string name)
			: this(clone.Database, name, true)
		{
			// The clone keeps Id 0 and IsNew true, so its Save inserts a separate profile.
			Networks = (from network in clone.Networks select network.Clone()).ToList();
		}

		private ControlProfileViewModel(ControlProfileDatabase database, string name, bool isNew)
		{
			Database = database;
			IsNew = isNew;

			Name = new RequiredTextViewModel(name, OnChange);
		}

		private ControlProfileDatabase Database { get; }

		public int Id { get; private set; }
		public RequiredTextViewModel Name { get; }

		public IEnumerable<ControlProfileNetworkViewModel> Networks { get; }

		public bool IsDefault => Id == DbControlProfile.DefaultProfileKey;

		public override string ValidationError
		{
			get
			{
				if (!Name.IsValid)
				{
					return "Profile name is invalid or in use".Translate();
				}

				return null;
			}
		}
		/// <summary>
		/// Always dirty, so every Save rewrites the name and the node set.
		/// </summary>
		public override bool IsDirty => true;

		public void Save()
		{
			if (!IsValid)
			{
				return;
			}

			Name.Commit();
			if (IsNew)
			{
				Id = Database.Add(Name.Value);
				IsNew = false;
				// A failure to write the security log is only logged, so the profile that was
				// already added stays, and the node writes below still run.
				try
				{
					string sslMessage = MLStrings.SecurityLogEntryForControlProfileAdded.Replace("%1", Name.Value);
					SecurityLogDB.writeSecurityLog(sslMessage, MLStrings.SecurityLogControlProfileWindowName);
				}
				catch (Exception e)
				{
					LoggerProvider.Current.Log(e);
				}
			}
			else
			{
				Database.Update(Id, Name.Value);
				Networks.SelectMany(network => network.Nodes).Where(node => !node.IsInProfile).ForEach(node => Database.DeleteNode(Id, node.Network.Id, node.Address));
			}

			// AddNode is called for every included node on each save, including nodes stored by an
			// earlier save.
			Networks.SelectMany(network => network.Nodes).Where(node => node.IsInProfile).ForEach(node => Database.AddNode(Id, node.Network.Id, node.Address));

			OnChange();
		}

		public ControlProfileViewModel Clone(string name)
		{
			return new ControlProfileViewModel(this, name);
		}
	}
}
