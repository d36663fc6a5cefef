/*
 * Exercises the storage and rule classes directly, without driving any screen. The storage test
 * points the static SACDBConnection at a new database file in a fresh temp folder. It then saves,
 * reads, saves again and deletes an inspection built by Inspection, checking each child table by
 * row count. The other tests build validators, an observable collection, the preferences and the
 * location-type lookups and check their results in isolation. Parallel runs are turned off for the
 * whole assembly, because these tests set static state such as the connection and the device data
 * folder.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using Xunit;
using ZenveZa.ViewModels;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenveZa.Tests
{
    /// <summary>The rules the jobs rest on: storage of an inspection, validators, preferences, spots.</summary>
    public class CoreRulesTests
    {
        /// <summary>
        /// Each call creates a new folder named with a GUID in "N" form (32 hex digits, no dashes),
        /// so no test reads files another test left.
        /// </summary>
        static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zenveza-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// Builds an unsaved inspection with one carrier and two vehicles (Make1/Model1,
        /// Make2/Model2), each holding three photos at location types 1 to 3. A full save therefore
        /// writes 1 inspection, 1 carrier, 2 vehicle and 6 photo rows.
        /// </summary>
        static InspectionsTable Inspection(string orderId) => new InspectionsTable
        {
            OrderId = orderId,
            CarrierInfo = new CarrierInfoTable { PickUpDate = "2026-12-13", EDelivaryDate = "2026-12-20" },
            VehicleInfo = Enumerable.Range(1, 2).Select(v => new VehicleInfoTable
            {
                Make = "Make" + v, Model = "Model" + v,
                InspectionPhotos = Enumerable.Range(1, 3).Select(p => new InspectionPhotosTable { LocationType = p, FilePath = $"/p/{v}/{p}.Jpeg" }).ToList()
            }).ToList()
        };

        [Fact]
        public async Task Inspection_is_saved_read_and_deleted_with_its_carrier_vehicles_and_photos()
        {
            SACDBConnection.DbConnection = null;
            // A fresh file in a fresh folder, so every row count below starts from zero.
            var connection = new SACDBConnection(Path.Combine(NewFolder(), AppSettings.DatabseName()));
            await connection.CreateAllTablesInitially();
            var tables = SACTableManipulations.Instance;

            Assert.True(await tables.UpdateorInsertDataWithChildren<InspectionsTable>(Inspection("P1")));
            // Assert.Single also checks that the nested carrier and vehicles were not stored as
            // inspections. The lines after it check that they come back attached to their parent.
            var stored = Assert.Single(await tables.GetAllData<InspectionsTable>());
            Assert.Equal("2026-12-20", stored.CarrierInfo.EDelivaryDate);
            Assert.Equal(new[] { "Make1", "Make2" }, stored.VehicleInfo.Select(v => v.Make).OrderBy(m => m));
            Assert.All(stored.VehicleInfo, v => Assert.Equal(3, v.InspectionPhotos.Count));

            // A vehicle taken off the order goes with its photos when the order is saved again.
            stored.VehicleInfo.RemoveAt(0);
            Assert.True(await tables.UpdateorInsertDataWithChildren<InspectionsTable>(stored));
            // 6 photos minus the removed vehicle's 3 leaves 3, so saving with children also
            // deletes the children that are no longer in the list.
            Assert.Equal(3, await SACDBConnection.DbConnection.Table<InspectionPhotosTable>().CountAsync());

            Assert.True(await tables.DeleteAllDataWithChildren<InspectionsTable>(stored));
            Assert.Empty(await tables.GetAllData<InspectionsTable>());
            // All three child tables must be empty, not only the inspections table.
            Assert.Equal(0, await SACDBConnection.DbConnection.Table<VehicleInfoTable>().CountAsync());
            Assert.Equal(0, await SACDBConnection.DbConnection.Table<InspectionPhotosTable>().CountAsync());
            Assert.Equal(0, await SACDBConnection.DbConnection.Table<CarrierInfoTable>().CountAsync());
        }

        /// <summary>
        /// Status picks the message key for the same fault: an empty delivery date gives
        /// EmptyEDeliveryDate at 0 and EmptyDeliveryDate at 1, and a pickup after delivery gives
        /// LargePickupDate or LargePickupDateD. Equal dates pass, so only a strictly later pickup
        /// fails.
        /// </summary>
        [Theory]
        [InlineData("", "2026-12-20", 0, "Validator_Carrier_EmptyPicupDate")]
        [InlineData("2026-12-13", "", 0, "Validator_Carrier_EmptyEDeliveryDate")]
        [InlineData("2026-12-13", "", 1, "Validator_Carrier_EmptyDeliveryDate")]
        [InlineData("2026-12-21", "2026-12-20", 0, "Validator_Carrier_LargePickupDate")]
        [InlineData("2026-12-21", "2026-12-20", 1, "Validator_Carrier_LargePickupDateD")]
        [InlineData("2026-12-20", "2026-12-20", 0, null)]
        public void Carrier_dates_are_checked_for_the_order_status(string pickup, string delivery, int status, string error)
        {
            // Both delivery fields get the same value, so whichever field a status reads holds the
            // date under test.
            var carrier = new CarrierInfoTable { PickUpDate = pickup, EDelivaryDate = delivery, DelivaryDate = delivery };
            var validator = new CarrierInfoValidator("", delivery);
            // Validate returns true exactly when no message is expected, and ErrorMessage stays
            // null on success.
            Assert.Equal(error == null, validator.Validate(carrier, status));
            Assert.Equal(error, validator.ErrorMessage);
        }

        [Fact]
        public void An_empty_photo_spot_fails_but_an_empty_note_cell_beside_it_does_not()
        {
            // A filled photo cell beside an empty note cell passes, so only Photo cells need a
            // FilePath.
            var cells = new ObservableCollection<InspectionPhotosViewModel>
            {
                new InspectionPhotosViewModel { CellType = (int)CellType.Photo, FilePath = "/p/1.Jpeg" },
                new InspectionPhotosViewModel { CellType = (int)CellType.Note },
            };
            Assert.True(new UploadPhotoValidators().Validate(cells));

            cells.Add(new InspectionPhotosViewModel { CellType = (int)CellType.Photo });
            var validator = new UploadPhotoValidators();
            Assert.False(validator.Validate(cells));
            // ErrorMessage holds a key, and the validator's indexer turns that key into the text
            // shown to the user.
            Assert.Equal("Please take or select the photo!", validator[validator.ErrorMessage]);
        }

        [Fact]
        public void A_profile_validator_checked_again_forgets_its_last_error()
        {
            var validator = new ProfileValidator();
            // The same instance fails for a profile with no FirstName, then passes for a full one,
            // so an earlier failure does not stick to later calls.
            Assert.False(validator.Validate(new UserProfileTable { LastName = "Doe" }));
            Assert.True(validator.Validate(new UserProfileTable { FirstName = "John", LastName = "Doe" }));
        }

        [Fact]
        public void A_list_cleared_of_its_items_no_longer_reports_their_changes()
        {
            var cell = new InspectionPhotosViewModel();
            var cells = new ZenveZa.Helpers.TrulyObservableCollection<InspectionPhotosViewModel> { cell };
            cells.Clear();
            var changes = 0;
            // The handler is attached after Clear, so it can only count events raised by item
            // property changes. Zero means the cleared item is no longer watched.
            cells.CollectionChanged += (sender, e) => changes++;
            cell.FilePath = "/p/1.Jpeg";
            Assert.Equal(0, changes);
        }

        [Fact]
        public void Rating_version_round_trips_through_the_preferences()
        {
            // With a new data folder no version is stored yet, so the first read is null.
            Android.StandIn.Device.DataFolder = NewFolder();
            Assert.Null(SACPreference.Instance.GetLastRatingVersion());
            SACPreference.Instance.SetLastRatingVersion(new Version(1, 2));
            Assert.Equal(new Version(1, 2), SACPreference.Instance.GetLastRatingVersion());
            // A four-part version must come back whole, not trimmed to the two parts stored
            // before.
            SACPreference.Instance.SetLastRatingVersion(new Version(1, 2, 3, 4));
            Assert.Equal(new Version(1, 2, 3, 4), SACPreference.Instance.GetLastRatingVersion());
        }

        [Fact]
        public void An_unknown_photo_spot_has_no_label_or_prompt()
        {
            Assert.Equal("Hood", SACLocationTypes.GetStringValue(EnumLocationTypes.Hood));
            // For a value the lookups don't know, both return an empty string rather than null or
            // an exception.
            Assert.Equal("", SACLocationTypes.GetStringValue((EnumLocationTypes)99));
            Assert.Equal("", SACLocationTypes.GetDescriptionValue((EnumLocationTypes)99));
        }
    }
}
