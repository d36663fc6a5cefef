#pragma warning disable 1591
//------------------------------------------------------------------------------
// The app's resource ids, kept by hand in the form Xamarin.Android generates: one constant per
// resource the code and the files under Resources/ name. Ids are numbered per type in name order
// (Attribute 0x7f03, Drawable 0x7f07, Id 0x7f08, Layout 0x7f0b, Menu 0x7f0c, String 0x7f10,
// Style 0x7f11, Xml 0x7f13); the draft list layout keeps the number DraftListView passes to
// SetContentView, 2131427359 (0x7f0b001f). Layout and menu constants name the files
// Resources/layout/<name>.xml and Resources/menu/<name>.xml.
//------------------------------------------------------------------------------

[assembly: global::Android.Runtime.ResourceDesigner("ZenveZa.Droid.Resource", IsApplication = true)]

namespace ZenveZa.Droid
{
    [global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource
    {
        public partial class Attribute
        {
            // aapt resource value: 0x7F030000
            public const int customFont = 0x7f030000;
        }

        public partial class Drawable
        {
            // aapt resource value: 0x7F070000
            public const int ic_fb_profile = 0x7f070000;

            // aapt resource value: 0x7F070001
            public const int ic_setting = 0x7f070001;

            // aapt resource value: 0x7F070002
            public const int icon = 0x7f070002;

            // aapt resource value: 0x7F070003
            public const int inspection_list_selected = 0x7f070003;

            // aapt resource value: 0x7F070004
            public const int inspection_tab_selected = 0x7f070004;

            // aapt resource value: 0x7F070005
            public const int inspection_tab_unselected = 0x7f070005;

            // aapt resource value: 0x7F070006
            public const int inspection_tab_unselected_left = 0x7f070006;

            // aapt resource value: 0x7F070007
            public const int launcherlogo_split = 0x7f070007;

            // aapt resource value: 0x7F070008
            public const int new_stage_three_active = 0x7f070008;

            // aapt resource value: 0x7F070009
            public const int new_stage_two_active = 0x7f070009;

            // aapt resource value: 0x7F07000A
            public const int nextbutton = 0x7f07000a;

            // aapt resource value: 0x7F07000B
            public const int option_btn_unselected = 0x7f07000b;

            // aapt resource value: 0x7F07000C
            public const int roundcorner_gray = 0x7f07000c;

            // aapt resource value: 0x7F07000D
            public const int roundcorner_green = 0x7f07000d;

            // aapt resource value: 0x7F07000E
            public const int save = 0x7f07000e;

            // aapt resource value: 0x7F07000F
            public const int TextBox = 0x7f07000f;
        }

        public partial class Id
        {
            // aapt resource value: 0x7F080000
            public const int action_cancel = 0x7f080000;

            // aapt resource value: 0x7F080001
            public const int action_choose_from_lie_rary = 0x7f080001;

            // aapt resource value: 0x7F080002
            public const int action_remove = 0x7f080002;

            // aapt resource value: 0x7F080003
            public const int action_takeagainphotos = 0x7f080003;

            // aapt resource value: 0x7F080004
            public const int btn_back = 0x7f080004;

            // aapt resource value: 0x7F080005
            public const int btn_Capture = 0x7f080005;

            // aapt resource value: 0x7F080006
            public const int btn_CaptureNext = 0x7f080006;

            // aapt resource value: 0x7F080007
            public const int btn_Delivery = 0x7f080007;

            // aapt resource value: 0x7F080008
            public const int btn_geo = 0x7f080008;

            // aapt resource value: 0x7F080009
            public const int btn_GetStarted = 0x7f080009;

            // aapt resource value: 0x7F08000A
            public const int btn_Go = 0x7f08000a;

            // aapt resource value: 0x7F08000B
            public const int btn_Next = 0x7f08000b;

            // aapt resource value: 0x7F08000C
            public const int btn_PickUp = 0x7f08000c;

            // aapt resource value: 0x7F08000D
            public const int btn_Previous = 0x7f08000d;

            // aapt resource value: 0x7F08000E
            public const int btn_right = 0x7f08000e;

            // aapt resource value: 0x7F08000F
            public const int btn_SaveAsDraft = 0x7f08000f;

            // aapt resource value: 0x7F080010
            public const int btn_SaveNote = 0x7f080010;

            // aapt resource value: 0x7F080011
            public const int btn_SaveOnly = 0x7f080011;

            // aapt resource value: 0x7F080012
            public const int btn_Send = 0x7f080012;

            // aapt resource value: 0x7F080013
            public const int clear = 0x7f080013;

            // aapt resource value: 0x7F080014
            public const int close = 0x7f080014;

            // aapt resource value: 0x7F080015
            public const int date_Delivery = 0x7f080015;

            // aapt resource value: 0x7F080016
            public const int date_PickUp = 0x7f080016;

            // aapt resource value: 0x7F080017
            public const int datePickUp = 0x7f080017;

            // aapt resource value: 0x7F080018
            public const int datePickUpDelivery = 0x7f080018;

            // aapt resource value: 0x7F080019
            public const int edt_CarrierName = 0x7f080019;

            // aapt resource value: 0x7F08001A
            public const int edt_ContactNumber = 0x7f08001a;

            // aapt resource value: 0x7F08001B
            public const int edt_DriverName = 0x7f08001b;

            // aapt resource value: 0x7F08001C
            public const int edt_EmailAddress = 0x7f08001c;

            // aapt resource value: 0x7F08001D
            public const int edt_FirstName = 0x7f08001d;

            // aapt resource value: 0x7F08001E
            public const int edt_LastName = 0x7f08001e;

            // aapt resource value: 0x7F08001F
            public const int edt_Make = 0x7f08001f;

            // aapt resource value: 0x7F080020
            public const int edt_Model = 0x7f080020;

            // aapt resource value: 0x7F080021
            public const int edt_Note = 0x7f080021;

            // aapt resource value: 0x7F080022
            public const int edt_OrderId = 0x7f080022;

            // aapt resource value: 0x7F080023
            public const int grid = 0x7f080023;

            // aapt resource value: 0x7F080024
            public const int image = 0x7f080024;

            // aapt resource value: 0x7F080025
            public const int img_cellImg = 0x7f080025;

            // aapt resource value: 0x7F080026
            public const int img_DraftDelete = 0x7f080026;

            // aapt resource value: 0x7F080027
            public const int img_Hint = 0x7f080027;

            // aapt resource value: 0x7F080028
            public const int img_OrderDelete = 0x7f080028;

            // aapt resource value: 0x7F080029
            public const int img_OrderMail = 0x7f080029;

            // aapt resource value: 0x7F08002A
            public const int img_ReviewPhoto = 0x7f08002a;

            // aapt resource value: 0x7F08002B
            public const int imgv_right = 0x7f08002b;

            // aapt resource value: 0x7F08002C
            public const int lbl_CarrierName = 0x7f08002c;

            // aapt resource value: 0x7F08002D
            public const int lbl_ContactNumber = 0x7f08002d;

            // aapt resource value: 0x7F08002E
            public const int lbl_DeliveryDate = 0x7f08002e;

            // aapt resource value: 0x7F08002F
            public const int lbl_DriverName = 0x7f08002f;

            // aapt resource value: 0x7F080030
            public const int lbl_EmailAddress = 0x7f080030;

            // aapt resource value: 0x7F080031
            public const int lbl_FirstName = 0x7f080031;

            // aapt resource value: 0x7F080032
            public const int lbl_GeoTagging = 0x7f080032;

            // aapt resource value: 0x7F080033
            public const int lbl_LastName = 0x7f080033;

            // aapt resource value: 0x7F080034
            public const int lbl_Make = 0x7f080034;

            // aapt resource value: 0x7F080035
            public const int lbl_Model = 0x7f080035;

            // aapt resource value: 0x7F080036
            public const int lbl_PickUpDate = 0x7f080036;

            // aapt resource value: 0x7F080037
            public const int lbl_ReviewDeliveryPhotos = 0x7f080037;

            // aapt resource value: 0x7F080038
            public const int lbl_ReviewPickupPhotos = 0x7f080038;

            // aapt resource value: 0x7F080039
            public const int lbl_UserEmail = 0x7f080039;

            // aapt resource value: 0x7F08003A
            public const int lbl_UserName = 0x7f08003a;

            // aapt resource value: 0x7F08003B
            public const int ll_AllOrders = 0x7f08003b;

            // aapt resource value: 0x7F08003C
            public const int ll_Delivery = 0x7f08003c;

            // aapt resource value: 0x7F08003D
            public const int ll_DeliveryPhotoCell = 0x7f08003d;

            // aapt resource value: 0x7F08003E
            public const int ll_DraftRow = 0x7f08003e;

            // aapt resource value: 0x7F08003F
            public const int ll_FeedBack = 0x7f08003f;

            // aapt resource value: 0x7F080040
            public const int ll_Footer = 0x7f080040;

            // aapt resource value: 0x7F080041
            public const int ll_GeoTag = 0x7f080041;

            // aapt resource value: 0x7F080042
            public const int ll_Header = 0x7f080042;

            // aapt resource value: 0x7F080043
            public const int ll_OrderRow = 0x7f080043;

            // aapt resource value: 0x7F080044
            public const int ll_PendingOrderRow = 0x7f080044;

            // aapt resource value: 0x7F080045
            public const int ll_PhotoCell = 0x7f080045;

            // aapt resource value: 0x7F080046
            public const int ll_PickUp = 0x7f080046;

            // aapt resource value: 0x7F080047
            public const int ll_ReviewDeliveryPhotos = 0x7f080047;

            // aapt resource value: 0x7F080048
            public const int ll_ReviewPhoto = 0x7f080048;

            // aapt resource value: 0x7F080049
            public const int ll_ReviewPickupPhotos = 0x7f080049;

            // aapt resource value: 0x7F08004A
            public const int ll_ReviewVehicleRow = 0x7f08004a;

            // aapt resource value: 0x7F08004B
            public const int ll_RightBtn = 0x7f08004b;

            // aapt resource value: 0x7F08004C
            public const int ll_Stages = 0x7f08004c;

            // aapt resource value: 0x7F08004D
            public const int ll_Tabs = 0x7f08004d;

            // aapt resource value: 0x7F08004E
            public const int ll_Thumbnails = 0x7f08004e;

            // aapt resource value: 0x7F08004F
            public const int ll_UserInfo = 0x7f08004f;

            // aapt resource value: 0x7F080050
            public const int ll_VehicleRow = 0x7f080050;

            // aapt resource value: 0x7F080051
            public const int lst_drafts = 0x7f080051;

            // aapt resource value: 0x7F080052
            public const int lst_orders = 0x7f080052;

            // aapt resource value: 0x7F080053
            public const int lstPickupReview = 0x7f080053;

            // aapt resource value: 0x7F080054
            public const int one = 0x7f080054;

            // aapt resource value: 0x7F080055
            public const int resacan = 0x7f080055;

            // aapt resource value: 0x7F080056
            public const int retake = 0x7f080056;

            // aapt resource value: 0x7F080057
            public const int scroll_AllOrders = 0x7f080057;

            // aapt resource value: 0x7F080058
            public const int scroll_ReviewDeliveryPhotos = 0x7f080058;

            // aapt resource value: 0x7F080059
            public const int scroll_ReviewPickupPhotos = 0x7f080059;

            // aapt resource value: 0x7F08005A
            public const int seletction = 0x7f08005a;

            // aapt resource value: 0x7F08005B
            public const int tag = 0x7f08005b;

            // aapt resource value: 0x7F08005C
            public const int three = 0x7f08005c;

            // aapt resource value: 0x7F08005D
            public const int two = 0x7f08005d;

            // aapt resource value: 0x7F08005E
            public const int txt_cellLocationName = 0x7f08005e;

            // aapt resource value: 0x7F08005F
            public const int txt_cellNote = 0x7f08005f;

            // aapt resource value: 0x7F080060
            public const int txt_comments = 0x7f080060;

            // aapt resource value: 0x7F080061
            public const int txt_Delivery = 0x7f080061;

            // aapt resource value: 0x7F080062
            public const int txt_DraftName = 0x7f080062;

            // aapt resource value: 0x7F080063
            public const int txt_FeedBack = 0x7f080063;

            // aapt resource value: 0x7F080064
            public const int txt_GeneralTitle = 0x7f080064;

            // aapt resource value: 0x7F080065
            public const int txt_GeoTagging = 0x7f080065;

            // aapt resource value: 0x7F080066
            public const int txt_HintDescription = 0x7f080066;

            // aapt resource value: 0x7F080067
            public const int txt_HintLocationName = 0x7f080067;

            // aapt resource value: 0x7F080068
            public const int txt_InspectionTitle = 0x7f080068;

            // aapt resource value: 0x7F080069
            public const int txt_Instruction = 0x7f080069;

            // aapt resource value: 0x7F08006A
            public const int txt_NoDrafts = 0x7f08006a;

            // aapt resource value: 0x7F08006B
            public const int txt_OrderName = 0x7f08006b;

            // aapt resource value: 0x7F08006C
            public const int txt_PendingOrderId = 0x7f08006c;

            // aapt resource value: 0x7F08006D
            public const int txt_PendingReports = 0x7f08006d;

            // aapt resource value: 0x7F08006E
            public const int txt_ProfileTitle = 0x7f08006e;

            // aapt resource value: 0x7F08006F
            public const int txt_ReviewDeliveryDate = 0x7f08006f;

            // aapt resource value: 0x7F080070
            public const int txt_ReviewPhotoName = 0x7f080070;

            // aapt resource value: 0x7F080071
            public const int txt_ReviewPickupDate = 0x7f080071;

            // aapt resource value: 0x7F080072
            public const int txt_ReviewVehicleName = 0x7f080072;

            // aapt resource value: 0x7F080073
            public const int txt_SplashTitle = 0x7f080073;

            // aapt resource value: 0x7F080074
            public const int txt_Stage = 0x7f080074;

            // aapt resource value: 0x7F080075
            public const int txt_stage2 = 0x7f080075;

            // aapt resource value: 0x7F080076
            public const int txt_Stage_2 = 0x7f080076;

            // aapt resource value: 0x7F080077
            public const int txt_Title = 0x7f080077;

            // aapt resource value: 0x7F080078
            public const int txt_UserEmail = 0x7f080078;

            // aapt resource value: 0x7F080079
            public const int txt_UserName = 0x7f080079;

            // aapt resource value: 0x7F08007A
            public const int txt_VehicleName = 0x7f08007a;

            // aapt resource value: 0x7F08007B
            public const int txtPickUp = 0x7f08007b;

            // aapt resource value: 0x7F08007C
            public const int vehiclelist = 0x7f08007c;
        }

        public partial class Layout
        {
            // aapt resource value: 0x7F0B001D
            public const int cell_delivery_photo = 0x7f0b001d;

            // aapt resource value: 0x7F0B001E
            public const int cell_photo = 0x7f0b001e;

            // aapt resource value: 0x7F0B001F
            public const int DraftListView = 0x7f0b001f;

            // aapt resource value: 0x7F0B0020
            public const int hint_view = 0x7f0b0020;

            // aapt resource value: 0x7F0B0021
            public const int inspection_list_view = 0x7f0b0021;

            // aapt resource value: 0x7F0B0022
            public const int order_detail_list_view = 0x7f0b0022;

            // aapt resource value: 0x7F0B0023
            public const int PhotosView = 0x7f0b0023;

            // aapt resource value: 0x7F0B0024
            public const int PickupReview = 0x7f0b0024;

            // aapt resource value: 0x7F0B0025
            public const int row_draft = 0x7f0b0025;

            // aapt resource value: 0x7F0B0026
            public const int row_order = 0x7f0b0026;

            // aapt resource value: 0x7F0B0027
            public const int row_pending_order = 0x7f0b0027;

            // aapt resource value: 0x7F0B0028
            public const int row_review_photo = 0x7f0b0028;

            // aapt resource value: 0x7F0B0029
            public const int row_review_vehicle = 0x7f0b0029;

            // aapt resource value: 0x7F0B002A
            public const int row_vehicle = 0x7f0b002a;

            // aapt resource value: 0x7F0B002B
            public const int SelectYourVehicleView = 0x7f0b002b;

            // aapt resource value: 0x7F0B002C
            public const int SplashView = 0x7f0b002c;

            // aapt resource value: 0x7F0B002D
            public const int UserProfileView = 0x7f0b002d;

            // aapt resource value: 0x7F0B002E
            public const int VehicleInfoView = 0x7f0b002e;

            // aapt resource value: 0x7F0B002F
            public const int view_addnotes = 0x7f0b002f;

            // aapt resource value: 0x7F0B0030
            public const int view_carrierInfo = 0x7f0b0030;

            // aapt resource value: 0x7F0B0031
            public const int view_deliveryCarrierInfo = 0x7f0b0031;

            // aapt resource value: 0x7F0B0032
            public const int view_deliveryUploadPhoto = 0x7f0b0032;
        }

        public partial class Menu
        {
            // aapt resource value: 0x7F0C0000
            public const int camera_button_popup = 0x7f0c0000;

            // aapt resource value: 0x7F0C0001
            public const int select_photo_view_popup_menu = 0x7f0c0001;

            // aapt resource value: 0x7F0C0002
            public const int settingsMenu = 0x7f0c0002;
        }

        public partial class String
        {
            // aapt resource value: 0x7F100000
            public const int app_name = 0x7f100000;
        }

        public partial class Style
        {
            // aapt resource value: 0x7F110000
            public const int Theme_Splash = 0x7f110000;
        }

        public partial class Styleable
        {
            // The attributes of <declare-styleable name="CustomText"> (Resources/values/attrs.xml),
            // sorted by id: android:textStyle, customFont.
            public static int[] CustomText = new int[]
            {
                0x01010097,
                0x7f030000
            };

            // aapt resource value: 0
            public const int CustomText_android_textStyle = 0;

            // aapt resource value: 1
            public const int CustomText_customFont = 1;
        }

        public partial class Xml
        {
            // aapt resource value: 0x7F130000
            public const int file_paths = 0x7f130000;
        }
    }
}
#pragma warning restore 1591
