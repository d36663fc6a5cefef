using MvvmCross.ViewModels;

namespace ZenveZa.ViewModels
{
    /// <summary>
    /// One cell of a photo grid: a fixed spot, an extra photo or the note beside it. It carries the
    /// fields of an InspectionPhotosTable row and raises a change for each, so the grid's
    /// TrulyObservableCollection redraws the cell when a photo or note is set.
    /// </summary>
    public class InspectionPhotosViewModel : MvxNotifyPropertyChanged
    {
        int _locationType;
        string _locationName;
        int _cellType = (int)ZenveZa.CellType.Photo;
        int _inspectionType;
        string _filePath;
        string _note = "";
        string _notePlaceHolder;
        string _photoDate;
        double _latitude;
        double _longitude;
        string _cityName;
        string _state;

        /// <summary>
        /// The spot (EnumLocationTypes, 1 to 12), or a higher number for an extra photo and its note.
        /// </summary>
        public int LocationType
        {
            get { return _locationType; }
            set { _locationType = value; RaisePropertyChanged(() => LocationType); }
        }

        public string LocationName
        {
            get { return _locationName; }
            set { _locationName = value; RaisePropertyChanged(() => LocationName); }
        }

        /// <summary>
        /// A CellType value as an int, as stored in InspectionPhotosTable.CellType.
        /// </summary>
        public int CellType
        {
            get { return _cellType; }
            set { _cellType = value; RaisePropertyChanged(() => CellType); }
        }

        /// <summary>
        /// An InspectionTypes value: 0 for a pickup photo, 1 for a delivery photo.
        /// </summary>
        public int InspectionType
        {
            get { return _inspectionType; }
            set { _inspectionType = value; RaisePropertyChanged(() => InspectionType); }
        }

        /// <summary>
        /// Path of the compressed photo; empty until the photo is taken.
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; RaisePropertyChanged(() => FilePath); }
        }

        public string Note
        {
            get { return _note; }
            set { _note = value; RaisePropertyChanged(() => Note); }
        }

        public string NotePlaceHolder
        {
            get { return _notePlaceHolder; }
            set { _notePlaceHolder = value; RaisePropertyChanged(() => NotePlaceHolder); }
        }

        public string PhotoDate
        {
            get { return _photoDate; }
            set { _photoDate = value; RaisePropertyChanged(() => PhotoDate); }
        }

        public double Latitude
        {
            get { return _latitude; }
            set { _latitude = value; RaisePropertyChanged(() => Latitude); }
        }

        public double Longitude
        {
            get { return _longitude; }
            set { _longitude = value; RaisePropertyChanged(() => Longitude); }
        }

        public string CityName
        {
            get { return _cityName; }
            set { _cityName = value; RaisePropertyChanged(() => CityName); }
        }

        public string State
        {
            get { return _state; }
            set { _state = value; RaisePropertyChanged(() => State); }
        }
    }
}
