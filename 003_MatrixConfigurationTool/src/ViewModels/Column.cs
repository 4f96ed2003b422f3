using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    ///  View Model to refer a column in building Layout grid
    /// </summary>
    sealed class Column : BindableBase
    {
        #region Private Properties

        /// <summary>
        /// Private property to store the "Column Description" value
        /// </summary>
        string _ColumnDescription;

        /// <summary>
        /// Private property to store the "Column Label" value
        /// </summary>
        string _ColumnLabel;

        /// <summary>
        /// Private property to store the "Back Ground Image" of the column
        /// </summary>
        string _BackgroundImage;

        /// <summary>
        /// Private property to store the "Border Brush" of the column
        /// </summary>
        public string _BorderBrush;

        #endregion

        #region Constructors
        /// <summary>
        /// Method to return instance of Column
        /// </summary>
        public Column() { }

        /// <summary>
        /// Method to return instance of Column with above properties
        /// </summary>
        /// <param name="columnNumber">Parameter to specify ColumnNumber </param>
        /// <param name="columnType">Parameter to specify ColumnType </param>
        /// <param name="columnDescription">Parameter to specify ColumnDescription </param>
        /// <param name="id">Parameter to specify columnID </param>
        /// <param name="backgroundImage">Parameter to specify the backgroundImageSource </param>
        public Column(int columnNumber, int columnType, string columnDescription, int id = 0, string backgroundImage = null)
        {
            // BuildingId is not set here and stays 0.
            ColumnNumber = columnNumber;
            ColumnType = columnType;
            ColumnDescription = columnDescription;
            BackgroundImage = backgroundImage;
            // Label and border come from the type alone: a Floor_Labels column gets the text
            // "Label", a Shaft column a transparent border, every other type an empty label and a
            // white border.
            ColumnLabel = columnType == (int)LayoutCustomizationViewModel.FloorTypes.Floor_Labels ? "Label" : string.Empty;
            Id = id;
            BorderBrush = columnType == (int)LayoutCustomizationViewModel.FloorTypes.Shaft ? "Transparent" : "White";
        }
        #endregion

        #region Public Methods       
        /// <summary>
        /// Property to Store and Retrieve Column Id 
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Property to Store and Retrieve Column Type
        /// </summary>
        public int ColumnType { get; set; }

        /// <summary>
        /// Property to Store and Retrieve Building Id
        /// </summary>
        public int BuildingId { get; set; }

        /// <summary>
        /// Property to Store and Retrieve Column Number
        /// </summary>
        public int ColumnNumber { get; set; }

        /// <summary>
        /// Property to Store and Retrieve Column description
        /// </summary>
        public string ColumnDescription
        {
            get
            {
                return _ColumnDescription;
            }
            set
            {
                this.SetProperty(ref _ColumnDescription, value);
            }
        }

        /// <summary>
        /// Property to Store and Retrieve Column Label
        /// </summary>
        public string ColumnLabel
        {
            get
            {
                return _ColumnLabel;
            }
            set
            {
                this.SetProperty(ref _ColumnLabel, value);
            }
        }

        /// <summary>
        /// Property to Store and Retrieve Column backgroundImage
        /// </summary>
        public string BackgroundImage
        {
            get
            {
                return _BackgroundImage;
            }
            set
            {
                this.SetProperty(ref _BackgroundImage, value);
            }
        }

        /// <summary>
        /// Property to Store and Retrieve Column Border Brush
        /// </summary>
        public string BorderBrush
        {
            get
            {
                return _BorderBrush;
            }
            set
            {
                this.SetProperty(ref _BorderBrush, value);
            }
        }
        #endregion
    }
}
