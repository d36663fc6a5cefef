using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using Velnelin.Droid.Converter;
using ZenveZa.ViewModels;

namespace ZenveZa.Droid.Views.Adapters
{
    /// <summary>
    /// Rows of the review list (lstPickupReview): one per vehicle of AllVehiclesList (a
    /// VehicleDetailViewModel), showing its name, its dates and its pickup and delivery photos with
    /// their spots and notes. The photo strips scroll sideways; the review screen's touch listener
    /// keeps the list from taking those gestures.
    /// </summary>
    public class PickupReviewAdapters : MvxAdapter
    {
        /// <summary>
        /// Size of the photo thumbnails in a row.
        /// </summary>
        public const int ThumbnailSize = 100;

        readonly Context _context;
        readonly ReviewViewModel _viewModel;
        readonly View.IOnTouchListener _touchListener;

        public PickupReviewAdapters(Context context, IMvxBindingContext bindingContext, ReviewViewModel viewModel, View.IOnTouchListener touchListener)
            : base(context, bindingContext as IMvxAndroidBindingContext)
        {
            _context = context;
            _viewModel = viewModel;
            _touchListener = touchListener;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView ?? LayoutInflater.From(_context).Inflate(Resource.Layout.row_review_vehicle, parent, false);
            var vehicle = ItemAt(position) as VehicleDetailViewModel;
            if (vehicle != null)
            {
                FillRow(row, vehicle);
            }
            return row;
        }

        object ItemAt(int position)
        {
            IEnumerable items = ItemsSource;
            if (items == null || position < 0)
            {
                return null;
            }
            return items.Cast<object>().ElementAtOrDefault(position);
        }

        void FillRow(View row, VehicleDetailViewModel vehicle)
        {
            row.FindViewById<TextView>(Resource.Id.txt_ReviewVehicleName).Text = vehicle.FullVehicleName;
            row.FindViewById<TextView>(Resource.Id.txt_ReviewPickupDate).Text = "Pickup date: " + vehicle.PickupDate;
            // A pickup (status 0) has only the estimated delivery date so far.
            string deliveryLabel = _viewModel != null && _viewModel.InspectionModel != null && _viewModel.InspectionModel.OrderStatus == (int)InspectionStatus.Pickup
                ? "Estimated delivery date: "
                : "Delivery date: ";
            row.FindViewById<TextView>(Resource.Id.txt_ReviewDeliveryDate).Text = deliveryLabel + vehicle.DeliveryDate;

            FillPhotos(row, vehicle.PickupList, Resource.Id.lbl_ReviewPickupPhotos, Resource.Id.scroll_ReviewPickupPhotos, Resource.Id.ll_ReviewPickupPhotos);
            FillPhotos(row, vehicle.DeliveryList, Resource.Id.lbl_ReviewDeliveryPhotos, Resource.Id.scroll_ReviewDeliveryPhotos, Resource.Id.ll_ReviewDeliveryPhotos);
        }

        /// <summary>
        /// One thumbnail per taken photo (spot or extra photo cell with a file), captioned with its
        /// spot ("Extra photo" for an extra one) and, when the note cell of that spot has text, the
        /// note. The label and strip are
        /// hidden when the list holds no photo.
        /// </summary>
        void FillPhotos(View row, List<InspectionPhotosTable> photos, int labelId, int scrollId, int stripId)
        {
            var strip = row.FindViewById<LinearLayout>(stripId);
            var scroll = row.FindViewById<View>(scrollId);
            var label = row.FindViewById<View>(labelId);
            strip.RemoveAllViews();
            if (_touchListener != null)
            {
                scroll.SetOnTouchListener(_touchListener);
            }

            var taken = (photos ?? new List<InspectionPhotosTable>())
                .Where(p => (p.CellType == (int)CellType.Photo || p.CellType == (int)CellType.AdditionalPhoto) && !string.IsNullOrEmpty(p.FilePath))
                .ToList();
            var visibility = taken.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
            label.Visibility = visibility;
            scroll.Visibility = visibility;

            var inflater = LayoutInflater.From(_context);
            foreach (var photo in taken)
            {
                View cell = inflater.Inflate(Resource.Layout.row_review_photo, strip, false);
                cell.FindViewById<ImageView>(Resource.Id.img_ReviewPhoto)
                    .SetImageBitmap(ImageConstants.LoadAndResizeBitmap(photo.FilePath, ThumbnailSize, ThumbnailSize));

                var note = photos.FirstOrDefault(p => p.CellType == (int)CellType.Note
                    && p.LocationType == photo.LocationType
                    && p.InspectionType == photo.InspectionType
                    && !string.IsNullOrEmpty(p.Note));
                // Extra photos have no spot name of their own.
                string caption = string.IsNullOrEmpty(photo.LocationName) ? "Extra photo" : photo.LocationName;
                if (note != null)
                {
                    caption += " - " + note.Note;
                }
                cell.FindViewById<TextView>(Resource.Id.txt_ReviewPhotoName).Text = caption;
                strip.AddView(cell);
            }
        }
    }
}
