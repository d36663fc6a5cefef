/*
 * Checks what happens at start-up and on the profile screen. A fresh start creates the SQLite
 * database with its five tables at user_version 1 and opens the profile screen. A version-0
 * database prepared in a new folder is upgraded on start. A profile can be saved, and editing it
 * updates the single stored row. Some tests open the database file directly with sqlite-net, while
 * others read through the app's shared SACDBConnection.
 */
using System.IO;
using System.Linq;
using Android.StandIn;
using SQLite;
using Xunit;

namespace ZenveZa.Tests
{
    public class StartAndProfileTests
    {
        [Fact]
        public void A_fresh_start_creates_the_database_and_opens_the_profile_screen()
        {
            AppOnDevice.Start();
            Assert.Equal("UserProfileView", AppOnDevice.Screen);
            Assert.Equal("Profile", AppOnDevice.Text("txt_Title"));

            // The file is opened directly, apart from the app's connection, so the schema can be
            // read as stored.
            using var db = new SQLiteConnection(Path.Combine(Device.FilesDir, AppSettings.DatabseName()));
            var tables = db.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table'");
            foreach (var table in new[] { "UserProfileTable", "InspectionsTable", "CarrierInfoTable", "VehicleInfoTable", "InspectionPhotosTable" })
                Assert.Contains(table, tables);
            // A user_version of 1 marks the current schema; the next test builds a database that
            // leaves it at 0.
            Assert.Equal(1, db.ExecuteScalar<int>("PRAGMA user_version"));
        }

        [Fact]
        public void A_database_of_version_0_keeps_each_photo_with_its_inspection_and_one_vehicle()
        {
            var folder = AppOnDevice.NewFolder();
            // The database goes under folder/files, where Start(folder) finds it, and user_version
            // is never set, so it stays at 0.
            using (var db = new SQLiteConnection(Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "files")).FullName, AppSettings.DatabseName())))
            {
                db.CreateTable<VehicleInfoTable>();
                db.CreateTable<InspectionPhotosTable>();
                // Inspection 1 gets two vehicles, and the two photos below belong to inspections 1
                // and 2.
                db.InsertAll(new[] { new VehicleInfoTable { InspectionId = 1, Make = "Ford", Model = "Focus" }, new VehicleInfoTable { InspectionId = 1, Make = "Ford", Model = "Fiesta" } });
                db.InsertAll(new[] { new InspectionPhotosTable { InspectionId = 1, FilePath = "/p/1.Jpeg" }, new InspectionPhotosTable { InspectionId = 2, FilePath = "/p/2.Jpeg" } });
            }
            AppOnDevice.Start(folder);
            var photos = SACDBConnection.DbConnection.Table<InspectionPhotosTable>().ToListAsync().Result;
            // Inspection 1's photo gets vehicle 1 although that inspection has two vehicles;
            // inspection 2 has no vehicle, so its photo gets 0.
            Assert.Equal(new[] { (1, 1), (2, 0) }, photos.OrderBy(p => p.InspectionId).Select(p => (p.InspectionId, p.VehicleId)));
        }

        [Fact]
        public void A_new_user_saves_a_profile_and_a_returning_user_lands_and_edits_it()
        {
            // The returned folder is passed to the next Start so the saved profile is still there.
            var folder = AppOnDevice.StartWithProfile();
            Assert.Equal("HomeView", AppOnDevice.Screen);
            var user = SACDBConnection.DbConnection.Table<UserProfileTable>().ToListAsync().Result.Single();
            Assert.Equal(("John", "Doe", "john@example.com"), (user.FirstName, user.LastName, user.EmailAddress));

            AppOnDevice.Start(folder);
            Assert.Equal("HomeView", AppOnDevice.Screen);
            Device.Tap("ll_RightBtn");
            // The "one" entry of the right-button menu opens the profile screen filled with the
            // stored values.
            Device.Menu("one");
            Assert.Equal("UserProfileView", AppOnDevice.Screen);
            Assert.Equal("John", AppOnDevice.Text("edt_FirstName"));
            Device.Type("edt_LastName", "Roe");
            Device.Tap("btn_GetStarted");
            // Single proves the edit updated the existing row rather than adding a second one.
            Assert.Equal("Roe", SACDBConnection.DbConnection.Table<UserProfileTable>().ToListAsync().Result.Single().LastName);
        }

        [Fact]
        public void Saving_a_profile_without_a_first_name_alerts()
        {
            AppOnDevice.Start();
            // Saving straight away on a fresh profile screen leaves the first name empty, so the
            // alert shows and the screen stays put.
            Device.Tap("btn_GetStarted");
            Assert.Equal("First name is required!", AppOnDevice.Dialog.Message);
            Assert.Equal("UserProfileView", AppOnDevice.Screen);
        }
    }
}
