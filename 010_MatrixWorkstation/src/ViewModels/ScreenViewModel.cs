/*
 * A node of the screen tree with a fixed id, name and parent, a bindable colour and expanded
 * state, and its child nodes. Selecting a node expands all of its ancestors.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
	internal sealed class ScreenViewModel : BindableBase
	{
		private bool _isSelected;
		private Color _color = Colors.Transparent;
		private bool _isExpanded = true;

		public ScreenViewModel(int id, string name, ScreenViewModel parent)
		{
			Id = id;
			Name = name;
			Parent = parent;
			SubScreens = new ObservableCollection<ScreenViewModel>();
		}

		public int Id { get; }

		public bool IsRoot => Parent == null;

		public ScreenViewModel Parent { get; }

		public string Name { get; }

		public Color Color
		{
			get { return _color; }
			set { SetProperty(ref _color, value); }
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				// SetProperty returns true only on a real change, so setting false, or setting
				// true again, leaves the ancestors as they are.
				if (SetProperty(ref _isSelected, value) && value)
				{
					for (ScreenViewModel current = Parent; current != null; current = current.Parent)
					{
						current.IsExpanded = true;
					}
				}
			}
		}

		public bool IsExpanded
		{
			get { return _isExpanded; }
			set { SetProperty(ref _isExpanded, value); }
		}

		public ObservableCollection<ScreenViewModel> SubScreens { get; }
	}
}
