/*
 * Builds a tree of ScreenViewModel nodes from the ScreenTree model and tracks the selected screen,
 * the ancestry path to it, and back and forward history. Each node is coloured from its screen's
 * first event and recoloured on model updates. A selection can come from commands, from
 * ScreenSelectedEvent, or from a node's IsSelected being set directly. Each of these paths updates
 * SelectedScreen, the ancestry and the history, and publishes ScreenSelectedEvent. Close detaches
 * from the model and keeps the old nodes in FloorScreens, so selecting a screen while unloaded
 * still resolves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Matrix.Common;
using Matrix.Workstation.Commands;
using Prism.Mvvm;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;

namespace Matrix.Workstation.ViewModels
{
	internal sealed class ScreenTreeViewModel : BindableBase
	{
		/// <summary>
		/// Works like browser history: a list of screen ids and a cursor that is -1 when empty.
		/// Previous and Next return 0 at either end, and callers treat 0 as no move.
		/// </summary>
		private sealed class ScreenHistoryTracker
		{
			public void Clear()
			{
				Screens.Clear();
				CurrentIndex = -1;
			}

			public ScreenHistoryTracker()
			{
				Screens = new List<int>();
				CurrentIndex = -1;
			}

			private List<int> Screens { get; }

			private int CurrentIndex { get; set; }

			public int Previous()
			{
				if (CurrentIndex > 0)
				{
					return Screens[--CurrentIndex];
				}

				return 0;
			}

			public int Next()
			{
				if (CurrentIndex < Screens.Count - 1)
				{
					return Screens[++CurrentIndex];
				}

				return 0;
			}

			/// <summary>
			/// Adding after moving back drops the forward entries. For example, with [1,2,3] and
			/// the cursor at 0, Add(5) removes 2 and 3, giving [1,5] with the cursor at 1.
			/// </summary>
			public void Add(int screenId)
			{
				if (CurrentIndex < Screens.Count - 1)
				{
					Screens.RemoveRange(CurrentIndex + 1, Screens.Count - CurrentIndex - 1);
				}

				Screens.Add(screenId);
				CurrentIndex++;
			}
		}

		/// <summary>
		/// Holds every node built by the current Load, keyed by id. Screen ids must be unique in
		/// the tree, because Dictionary.Add throws on a duplicate.
		/// </summary>
		private Dictionary<int, ScreenViewModel> Screens { get; } = new Dictionary<int, ScreenViewModel>();

		/// <summary>
		/// Holds the nodes from the last Close. SelectScreen falls back to it when an id is not
		/// among the live nodes.
		/// </summary>
		private Dictionary<int, ScreenViewModel> FloorScreens { get; set;} = new Dictionary<int, ScreenViewModel>();

		public ScreenTreeViewModel(ScreenTree model, IEventAggregator eventAggregator, ViewPermission viewPermission)
		{
			Model = model;
			EventAggregator = eventAggregator;
			ViewPermission = viewPermission;
			RootScreens = new ObservableCollection<ScreenViewModel>();
			CurrentScreenAncestry = new ObservableCollection<ScreenViewModel>();

			SelectScreenCommand = new Matrix.Common.DelegateCommand<int>(i => SelectScreen(i));
			ExpandTreeCommand = new DelegateCommand(() => ExpandCollapseTree(true));
			CollapseTreeCommand = new DelegateCommand(() => ExpandCollapseTree(false));
			NextScreenNavigateCommand = new DelegateCommand(NextScreenNavigate);
			PreviousScreenNavigateCommand = new DelegateCommand(PreviousScreenNavigate);
			ParentScreenNavigateCommand = new DelegateCommand(ParentScreenNavigate);
			LoadCommand = new DelegateCommand(Load);
			CloseCommand = new DelegateCommand(Close);
			NavigationHistory = new ScreenHistoryTracker();

			// The tree both listens to and publishes this event. A re-entrant call stops at the
			// check that the screen is already selected.
			EventAggregator.GetEvent<ScreenSelectedEvent>().Subscribe(e => SelectScreen(e.ScreenId));
		}

		private void NextScreenNavigate()
		{
			int id = NavigationHistory.Next();

			if (id > 0)
			{
				// Passes false so the history cursor moves instead of a new entry being appended.
				SelectScreen(id, false);
			}
		}

		private void PreviousScreenNavigate()
		{
			int id = NavigationHistory.Previous();

			if (id > 0)
			{
				SelectScreen(id, false);
			}
		}

		private void ParentScreenNavigate()
		{
			if (SelectedScreen?.Parent != null)
			{
				SelectScreen(SelectedScreen.Parent.Id);
			}
		}

		private IEventAggregator EventAggregator { get; }

		private ScreenTree Model { get; }

		private ScreenHistoryTracker NavigationHistory { get; }

		private int SelectedScreenId { get; set; }

		private bool IsLoaded { get; set; }

		public ViewPermission ViewPermission { get; }

		public ObservableCollection<ScreenViewModel> CurrentScreenAncestry { get; }

		public ObservableCollection<ScreenViewModel> RootScreens { get; }

		public ScreenViewModel SelectedScreen { get; set; }

		public DelegateCommand<int> SelectScreenCommand { get; }

		public DelegateCommand ExpandTreeCommand { get; }

		public DelegateCommand CollapseTreeCommand { get; }

		public DelegateCommand NextScreenNavigateCommand { get; }

		public DelegateCommand PreviousScreenNavigateCommand { get; }

		public DelegateCommand ParentScreenNavigateCommand { get; }

		public System.Windows.Input.ICommand LoadCommand { get; }

		public System.Windows.Input.ICommand CloseCommand { get; }

		private void ExpandCollapseTree(bool isExpanded)
		{
			foreach (ScreenViewModel s in Screens.Values)
			{
				s.IsExpanded = isExpanded;
			}
		}

		private void Model_Update(object sender, ScreenTreeUpdateEvent e)
		{
			// Updates for ids that are not in the tree are ignored.
			ScreenViewModel screenViewModel = Screens.GetValueOrDefault(e.ScreenId, null);

			if (screenViewModel != null)
			{
				screenViewModel.Color = GetScreenColor(e.HighestPriorityEvent);
			}
		}

		public void Load()
		{
			if (IsLoaded)
			{
				return;
			}

			// IsLoaded is false here, so Close clears any leftover nodes and saves them into
			// FloorScreens before the rebuild.
			Close();

			IsLoaded = true;
			
			Model.Update += Model_Update;

			if (Model.RootScreen != null)
			{
				var rootScreen = new ScreenViewModel(Model.RootScreen.Id, Model.RootScreen.Name, null)
				{
					Color = GetScreenColor(Model.RootScreen.Events.FirstOrDefault())
				};

				RootScreens.Add(rootScreen);

				CacheScreen(rootScreen);

				LoadSubScreens(rootScreen, Model.RootScreen.SubTree);

				// Restores the last selected id, or falls back to the root when the model does not
				// know that id (for example 0 before any selection).
				ScreenTree.Screen selectedScreen = Model.GetScreen(SelectedScreenId) ?? Model.RootScreen;

				if (selectedScreen != null)
				{
					SelectScreen(selectedScreen.Id);
				}
			}
		}

		private void Close()
		{
			IsLoaded = false;

			Model.Update -= Model_Update;

			CurrentScreenAncestry.Clear();
			RootScreens.Clear();
			// Cleared first so the copy below cannot hit a duplicate key.
			FloorScreens.Clear();

			Screens.Values.ForEach(x => FloorScreens.Add(x.Id, x));

			// Unsubscribes the old nodes so they no longer drive selection once replaced.
			Screens.Values.ForEach(s => s.PropertyChanged -= OnScreenPropertyChanged);
			Screens.Clear();

			if (SelectedScreen != null)
			{
				// Rebuilds the ancestry from the old selection so the breadcrumb survives while
				// unloaded.
				UpdateCurrentScreenAncestry(SelectedScreen);
			}
		}

		private void CacheScreen(ScreenViewModel s)
		{
			Screens.Add(s.Id, s);

			s.PropertyChanged += OnScreenPropertyChanged;
		}

		private void LoadSubScreens(ScreenViewModel parent, IEnumerable<ScreenTree.Screen> subScreens)
		{
			foreach (ScreenTree.Screen subScreen in subScreens)
			{
				// Name and events are read from the model's entry for the id, while recursion
				// continues with the SubTree of the enumerated item.
				ScreenTree.Screen newSubScreen = Model.GetScreen(subScreen.Id);

				var screen = new ScreenViewModel(newSubScreen.Id, newSubScreen.Name, parent)
				{
					Color = GetScreenColor(newSubScreen.Events.FirstOrDefault())
				};

				CacheScreen(screen);

				parent.SubScreens.Add(screen);

				LoadSubScreens(screen, subScreen.SubTree);
			}
		}

		/// <summary>
		/// Returns transparent unless the event is offnormal; an offnormal event with no
		/// StatusClass passes 0 to ToColor.
		/// </summary>
		private static Color GetScreenColor(IEvent e)
		{
			Color color = Colors.Transparent;

			if (e != null && e.IsOffnormal)
			{
				color = (e.StatusClass?.Color ?? 0).ToColor();
			}

			return color;
		}

		/// <summary>
		/// Handles a node whose IsSelected was set directly rather than through SelectScreen.
		/// </summary>
		private void OnScreenPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ScreenViewModel.IsSelected))
			{
				var screen = (ScreenViewModel) sender;

				// SelectScreen assigns SelectedScreen before setting IsSelected, so this handler
				// then sees the same screen and does nothing. This stops the history entry and
				// event from being doubled.
				if (screen.IsSelected && SelectedScreen != screen)
				{
					if (SelectedScreen != null)
					{
						SelectedScreen.IsSelected = false;
					}

					SelectedScreen = screen;
					SelectedScreenId = SelectedScreen.Id;
					
					UpdateCurrentScreenAncestry(screen);

					NavigationHistory.Add(screen.Id);

					EventAggregator.Publish(new ScreenSelectedEvent(screen.Id));
				}
			}
		}

		private void SelectScreen(int screenId, bool updateHistory = true)
		{
			GC.Collect();

			// While unloaded with no cached screens, only the id is stored for Load to restore.
			if (!IsLoaded && FloorScreens.Count == 0)
			{
				SelectedScreenId = screenId;
				return;
			}

			// Live nodes are tried first, then the FloorScreens copy; an unknown id is ignored.
			var screen = Screens.GetValueOrDefault(screenId, null);

			if (screen == null)
			{
				screen = FloorScreens.GetValueOrDefault(screenId, null);
			}

			if (SelectedScreen == screen || screen == null)
			{
				return;
			}

			if (SelectedScreen != null)
			{
				// Deselecting the old node does not reach the handler's main branch, because
				// IsSelected is false.
				SelectedScreen.IsSelected = false;
			}

			SelectedScreen = screen;
			screen.IsSelected = true;
			SelectedScreenId = screen.Id;

			EventAggregator.Publish(new ScreenSelectedEvent(screen.Id));

			UpdateCurrentScreenAncestry(screen);

			if (updateHistory && SelectedScreen != null)
			{
				NavigationHistory.Add(SelectedScreen.Id);
			}
		}

		/// <summary>
		/// Builds the path root first. For C under B under A, it inserts C, then B at the front,
		/// then A, giving [A,B,C].
		/// </summary>
		private void UpdateCurrentScreenAncestry(ScreenViewModel screen)
		{
			CurrentScreenAncestry.Clear();

			for (ScreenViewModel current = screen; current != null; current = current.Parent)
			{
				CurrentScreenAncestry.Insert(0, current);
			}
		}
	}
}
