namespace ZenveZa
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using ZenveZa.ViewModels;

    /// <summary>
    /// Upload photo validators.
    /// </summary>
    public class UploadPhotoValidators : Validator
    {
        /// <summary>
        /// Validate the specified _allInspectionPhotosModel.
        /// </summary>
        /// <returns>The validate.</returns>
        /// <param name="_allInspectionPhotosModel">All inspection photos model.</param>
        public bool Validate(ObservableCollection<InspectionPhotosViewModel> _allInspectionPhotosModel)
        {
            // Any photo cell without a photo fails; note cells hold no photo and are skipped. An
            // empty collection passes.
            if ((from i in _allInspectionPhotosModel
                    where string.IsNullOrEmpty(i.FilePath) && i.CellType != (int)CellType.Note
                    select i).ToList().Count > 0)
            {
                ErrorMessage = "Validator_Upload_EmptyPhotoLocation";
            }
            return string.IsNullOrWhiteSpace(ErrorMessage);
        }
    }
}
