using Matrix.Common;
using Matrix.Common.Db;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// ViewModel to store Column Insertion options Column Type and Column position
    /// </summary>
    sealed class LayoutOptionsViewModel : BindableBase
    {
        #region private Properties
        /// <summary>
        /// View model Property to store the Column Type Selected from the "Select Position Window"
        /// </summary>
        FloorAreas _SelectedType = null;

        /// <summary>
        /// View model Property to store the  Position Selected from the "Select Position Window"
        /// </summary>
        LayoutPosition _SelectedPosition = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor Initializes instance of LayoutOptionsViewModel
        /// </summary>
        /// <param name="dataStore"></param>
        public LayoutOptionsViewModel(IDataStore dataStore)
        {
            DataStore = dataStore;
            ColumnTypes = new ObservableCollection<FloorAreas>();

            // Floor labels are left out here too, so the insert dialog cannot offer them; the
            // caller still checks in case one is chosen.
            DataStore.MstStatDb.GetFloorAreas().Where(y => y.Id != (int)LayoutCustomizationViewModel.FloorTypes.Floor_Labels).ForEach(x => this.ColumnTypes.Add(x));
            // Defaults to the first type and the first position (Left), so a confirmed dialog
            // always carries both values.
            this.SelectedType = this.ColumnTypes.FirstOrDefault();
            CancelCommand = new DelegateCancelCommand(Cancel);
            SelectedPosition = LayoutPosition.FirstOrDefault();
        }

        /// <summary>
        /// Method to cancel Column Insertion Window
        /// </summary>
        bool Cancel(bool value)
        {
            // Null selections tell the caller the dialog was cancelled and nothing should be
            // inserted.
            this.SelectedType = null;
            SelectedPosition = null;
            return true;
        }
        #endregion

        #region Public Methods        

        /// <summary>
        /// To Store and Retrieve the Value of <see cref="ICancelCommand"/>
        /// </summary>
        public ICancelCommand CancelCommand { get; set; }

        /// <summary>
        /// To Store and Retrieve the Value of <see cref="ICommand"/>
        /// </summary>
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// To store and retrieve the <see cref="IDataStore"/>
        /// </summary>
        public IDataStore DataStore { get; set; }

        /// <summary>
        /// To create an instance of <see cref="ObservableCollection{T}"/> for Column Types
        /// </summary>
        public ObservableCollection<FloorAreas> ColumnTypes { get; set; }

        /// <summary>
        ///To Store and Retrieve the Value of <see cref="SelectedType"/>
        /// </summary>
        public FloorAreas SelectedType
        {
            get { return _SelectedType; }
            set
            {
                this.SetProperty(ref _SelectedType, value);
            }
        }

        /// <summary>
        ///To Store and Retrieve the Value of <see cref="SelectedPosition"/>
        /// </summary>
        public LayoutPosition SelectedPosition
        {
            get { return _SelectedPosition; }
            set
            {
                this.SetProperty(ref _SelectedPosition, value);
            }
        }

        /// <summary>
        /// Method that deliver Column position
        /// </summary>
        public static IEnumerable<LayoutPosition> LayoutPosition { get; } = new List<LayoutPosition>()
        {
            new LayoutPosition(1, MLStrings.Left),
            new LayoutPosition(2, MLStrings.Right)
        };
        #endregion
    }

    /// <summary>
    /// Column position details
    /// </summary>
    public class LayoutPosition
    {
        /// <summary> Constructor Initializes instance of LayoutPosition</summary>
        /// <param name="id">Parameter to specify Id </param>
        /// <param name="position">Parameter to specify Description </param>
        public LayoutPosition(int id, string position)
        {
            Id = id;
            Description = position;
        }

        /// <summary>
        /// To Store and Retrieve the Column Id.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// To Store and Retrieve the Column Description.
        /// </summary>
        public string Description { get; set; }
    }
}
