using Matrix.Common;

namespace Matrix.Workstation.ViewModels
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;

	using Infragistics.Collections;

	using Prism.Mvvm;

	/// <summary>
	/// Base view model for the NFN explorer tree items.
	/// </summary>
	internal abstract class NfnObjectBaseViewModel : BindableBase
	{
		private bool _isSelected;
		private bool _isExpanded;
		private string _name;

		/// <summary>
		/// Initializes a new instance of the <see cref="NfnObjectBaseViewModel" /> class.
		/// </summary>
		/// <param name="parent">The parent.</param>
		protected NfnObjectBaseViewModel(NfnObjectBaseViewModel parent)
		{
			this.Parent = parent;
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		public string Name
		{
			get
			{
				return _name;
			}

			protected set
			{
				this.SetProperty(ref _name, value);
			}
		}

		/// <summary>
		/// Gets the children.
		/// </summary>
		/// <value>
		/// The children.
		/// </value>
		public ObservableCollectionExtended<NfnObjectBaseViewModel> Children { get; } = new ObservableCollectionExtended<NfnObjectBaseViewModel>();

		/// <summary>
		/// Gets the custom properties.
		/// </summary>
		/// <value>
		/// The properties to be displayed in the NFN service property view.
		/// </value>
		public ObservableCollectionExtended<NfnPropertyViewModel> Properties { get; } = new ObservableCollectionExtended<NfnPropertyViewModel>();

		/// <summary>
		/// Gets the parent.
		/// </summary>
		/// <value>
		/// The parent.
		/// </value>
		public NfnObjectBaseViewModel Parent { get; }

		/// <summary>
		/// Gets the full path to this item starting from the root and including itself.
		/// </summary>
		/// <value>
		/// The full path.
		/// </value>
		public IEnumerable<string> FullPath => this.Flatten(x => x.Parent).Select(x => x.Name).Reverse().ToList();

		/// <summary>
		/// Gets a value indicating whether this instance can be selected.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance can be selected; otherwise, <c>false</c>.
		/// </value>
		protected virtual bool CanSelect => false;

		/// <summary>
		/// Gets a value indicating whether [online].
		/// </summary>
		/// <value>
		///   <c>true</c> if [online]; otherwise, <c>false</c>.
		/// </value>
		public virtual bool IsOnline => true;

		/// <summary>
		/// Gets a value indicating whether children can be loaded.
		/// </summary>
		/// <value>
		///   <c>true</c> if children can be loaded; otherwise, <c>false</c>.
		/// </value>
		public virtual bool CanLoadChildren => false;

		/// <summary>
		/// Gets or sets a value indicating whether this instance is selected.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is selected; otherwise, <c>false</c>.
		/// </value>
		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}

			set
			{
				// Sets are ignored on items that cannot be selected, so their value stays false
				// and no change is raised.
				if (this.CanSelect)
				{
					this.SetProperty(ref _isSelected, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is expanded.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is expanded; otherwise, <c>false</c>.
		/// </value>
		public bool IsExpanded
		{
			get
			{
				return _isExpanded;
			}
			set
			{
				// Children load only when the item changes from collapsed to expanded and can
				// load. Setting true again while already expanded does nothing.
				if (this.SetProperty(ref _isExpanded, value) && value && this.CanLoadChildren)
				{
					this.LoadChildren();
				}
			}
		}

		/// <summary>
		/// Loads the <see cref="Children"/> objects.
		/// </summary>
		protected virtual void LoadChildren()
		{
		}
	}

	/// <summary>
	/// View model for NfnTreeItem.
	/// </summary>
	internal class NfnDataObjectViewModel : NfnObjectBaseViewModel
	{
		private bool _isSubTreeLoaded;

		/// <summary>
		/// Initializes a new instance of the <see cref="NfnDataObjectViewModel" /> class.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="data">The data.</param>
		/// <param name="service">The service.</param>
		public NfnDataObjectViewModel(NfnObjectBaseViewModel parent, NfnTreeItem data, NfnExplorerPaneViewModel service)
			: base(parent)
		{
			this.Data = data;
			this.Service = service;
			// Derived classes overwrite this name in their own constructors, which run after this
			// one.
			this.Name = this.Data.Text;
			// Data must be assigned first, because CanLoadChildren reads it. An item with nothing
			// to load counts as already loaded and gets no placeholder.
			this._isSubTreeLoaded = !this.CanLoadChildren;

			// A loadable item starts with one loading child, so the tree shows an expander before
			// any children are fetched.
			this.UpdateLoadingPlaceholder();
		}

		/// <summary>
		/// Gets the <see cref="NfnExplorerPaneViewModel"/> object.
		/// </summary>
		private NfnExplorerPaneViewModel Service { get; }

		/// <summary>
		/// Gets a value indicating whether this instance can be selected.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance can be selected; otherwise, <c>false</c>.
		/// </value>
		protected override bool CanSelect => true;

		/// <summary>
		/// Gets a value indicating whether children can be loaded.
		/// </summary>
		/// <value>
		/// <c>true</c> if children can be loaded; otherwise, <c>false</c>.
		/// </value>
		public override bool CanLoadChildren => this.Data.HasSubTree && this.Data.IsOnline;

		/// <summary>
		/// Gets a value indicating whether [online].
		/// </summary>
		/// <value>
		///   <c>true</c> if [online]; otherwise, <c>false</c>.
		/// </value>
		public override bool IsOnline => this.Data.IsOnline;

		/// <summary>
		/// Gets the model.
		/// </summary>
		/// <value>
		/// The model.
		/// </value>
		public NfnTreeItem Data { get; }

		/// <summary>
		/// Gets a value indicating whether this instance is sub tree loaded.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is sub tree loaded; otherwise, <c>false</c>.
		/// </value>
		internal bool IsSubTreeLoaded
		{
			get
			{
				// CanLoadChildren is checked live, so an item that goes offline reports itself as
				// loaded whatever the stored flag says.
				return !this.CanLoadChildren || this._isSubTreeLoaded;
			}

			set
			{
				// The stored flag is forced true when children cannot be loaded. The placeholder
				// is updated only when the stored value actually changes.
				if (this.SetProperty(ref this._isSubTreeLoaded, value || !this.CanLoadChildren))
				{
					this.UpdateLoadingPlaceholder();
				}
			}
		}

		/// <summary>
		/// Requests the sub tree items from the service.
		/// </summary>
		protected override void LoadChildren()
		{
			// While the flag stays false, each collapse and re-expand requests the sub tree again.
			// An item without a SubTreeId never requests it.
			if (!this.IsSubTreeLoaded && this.Data.SubTreeId != null)
			{
				this.Service.GetSubTreeItems(this);
			}
		}

		private void UpdateLoadingPlaceholder()
		{
			if (this.IsSubTreeLoaded)
			{
				// The placeholder is expected at index 0, and only that position is checked.
				if (this.Children.Count > 0 && this.Children[0] is NfnLoadingObjectViewModel)
				{
					this.Children.RemoveAt(0);
				}
			}
			else
			{
				// The placeholder is appended, so calling this again while unloaded adds another
				// one.
				this.Children.Add(new NfnLoadingObjectViewModel(this));
			}
		}
	}

	/// <summary>
	/// View model for <see cref="INetwork"/> with <see cref="NfnTreeItem"/> as model.
	/// </summary>
	internal sealed class NfnNetworkObjectViewModel : NfnDataObjectViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NfnNetworkObjectViewModel" /> class.
		/// </summary>
		/// <param name="network">The network.</param>
		/// <param name="model">The model.</param>
		/// <param name="parent">The parent.</param>
        /// <param name="service">The service.</param>
		public NfnNetworkObjectViewModel(INetwork network, NfnTreeItem model, NfnObjectBaseViewModel parent, NfnExplorerPaneViewModel service)
			: base(parent, model, service)
		{
			this.Network = network;
			// With no network, the tree item text is used as the name.
			this.Name = this.Network?.Name ?? model.Text;
		}

		/// <summary>
		/// Gets the <see cref="INetwork"/> instance.
		/// </summary>
		/// <value>
		/// The <see cref="INetwork"/> instance.
		/// </value>
		private INetwork Network { get; }

		/// <summary>
		/// Gets the address.
		/// </summary>
		/// <value>
		/// The address.
		/// </value>
		public int Address => this.Network?.Address ?? this.Data.NfnObject.Network;
	}

	/// <summary>
	/// View model for <see cref="INode"/> with <see cref="NfnTreeItem"/> as model.
	/// </summary>
	internal sealed class NfnNodeObjectViewModel : NfnDataObjectViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NfnNodeObjectViewModel" /> class.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <param name="model">The model.</param>
		/// <param name="parent">The parent.</param>
		/// <param name="service">The service.</param>
		public NfnNodeObjectViewModel(INode node, NfnTreeItem model, NfnObjectBaseViewModel parent, NfnExplorerPaneViewModel service)
			: base(parent, model, service)
		{
			// The node may be null. UpdateNode then falls back to the tree item text.
			this.UpdateNode(node);
		}

		/// <summary>
		/// Gets or sets the <see cref="INode"/> instance.
		/// </summary>
		private INode Node { get; set; }

		/// <summary>
		/// Gets the address.
		/// </summary>
		/// <value>
		/// The address.
		/// </value>
		public string Address => this.Node?.Address ?? GetNodeAddress(this.Data.NfnObject.Node);

		/// <summary>
		/// Gets the node key.
		/// </summary>
		/// <value>
		/// The node key.
		/// </value>
		public string NodeKey => this.Node?.Key ?? Matrix.Workstation.Node.GetKey(this.Data.NfnObject.Network, this.Address);

		/// <summary>
		/// Gets the formatted node address.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns>The address.</returns>
		public static string GetNodeAddress(int node)
		{
			// The number is zero padded to at least three digits in invariant culture: 7 gives
			// "N007", 42 gives "N042", 1234 gives "N1234" and -5 gives "N-005".
			return $"N{node.ToString("000", CultureInfo.InvariantCulture)}";
		}

		/// <summary>
		/// Gets the formatted node key.
		/// </summary>
		/// <param name="nfnObject">The NFN object.</param>
		/// <returns>The node key.</returns>
		public static string GetNodeKey(NfnTreeItemNfnObject nfnObject)
		{
			// Builds the same key as NodeKey produces when no INode is attached.
			return Matrix.Workstation.Node.GetKey(nfnObject.Network, GetNodeAddress(nfnObject.Node));
		}

		/// <summary>
		/// Updates the node.
		/// </summary>
		/// <param name="node">The node.</param>
		public void UpdateNode(INode node)
		{
			this.Node = node;

			// The address and description are shown only when the description is not blank.
			// Otherwise, including for a null node, the tree item text is used. SetProperty raises
			// the change so the tree refreshes.
			this.Name = !string.IsNullOrWhiteSpace(this.Node?.Description) ? $"{this.Node.Address} - {this.Node.Description}" : this.Data.Text;
		}
	}
}
