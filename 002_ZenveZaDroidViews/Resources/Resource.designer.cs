#pragma warning disable 1591
//------------------------------------------------------------------------------
// The app's resource ids, kept by hand in the form Xamarin.Android generates: one constant per
// resource the code and the files under Resources/ name. Ids are numbered per type in name order
// (Attribute 0x7f03, Drawable 0x7f07, Id 0x7f08, Layout 0x7f0b, Menu 0x7f0c, String 0x7f10,
// Style 0x7f11, Xml 0x7f13); the draft list layout keeps the number the app gave it,
// 2131427359 (0x7f0b001f). Layout and menu constants name the files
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
            public const int customFont = 0x7f030000;
        }

        public partial class Drawable
        {
            public const int ic_fb_profile = 0x7f070000;
            public const int ic_setting = 0x7f070001;
            public const int icon = 0x7f070002;
            public const int inspection_list_selected = 0x7f070003;
            public const int inspection_tab_selected = 0x7f070004;
            public const int inspection_tab_unselected = 0x7f070005;
            public const int inspection_tab_unselected_left = 0x7f070006;
            public const int launcherlogo_split = 0x7f070007;
            public const int new_stage_three_active = 0x7f070008;
            public const int new_stage_two_active = 0x7f070009;
            public const int nextbutton = 0x7f07000a;
            public const int option_btn_unselected = 0x7f07000b;
            public const int roundcorner_gray = 0x7f07000c;
            public const int roundcorner_green = 0x7f07000d;
            public const int save = 0x7f07000e;
            public const int TextBox = 0x7f07000f;
        }

        public partial class Id
        {
            public const int action_cancel = 0x7f080000;
            public const int action_choose_from_lie_rary = 0x7f080001;
            public const int action_remove = 0x7f080002;
            public const int action_takeagainphotos = 0x7f080003;
            public const int btn_back = 0x7f080004;
            public const int btn_Capture = 0x7f080005;
            public const int btn_CaptureNext = 0x7f080006;
            public const int btn_Delivery = 0x7f080007;
            public const int btn_geo = 0x7f080008;
            public const int btn_GetStarted = 0x7f080009;
            public const int btn_Go = 0x7f08000a;
            public const int btn_Next = 0x7f08000b;
            public const int btn_PickUp = 0x7f08000c;
            public const int btn_Previous = 0x7f08000d;
            public const int btn_right = 0x7f08000e;
            public const int btn_SaveAsDraft = 0x7f08000f;
            public const int btn_SaveNote = 0x7f080010;
            public const int btn_SaveOnly = 0x7f080011;
            public const int btn_Send = 0x7f080012;
            public const int clear = 0x7f080013;
            public const int close = 0x7f080014;
            public const int date_Delivery = 0x7f080015;
            public const int date_PickUp = 0x7f080016;
            public const int datePickUp = 0x7f080017;
            public const int datePickUpDelivery = 0x7f080018;
            public const int edt_CarrierName = 0x7f080019;
            public const int edt_ContactNumber = 0x7f08001a;
            public const int edt_DriverName = 0x7f08001b;
            public const int edt_EmailAddress = 0x7f08001c;
            public const int edt_FirstName = 0x7f08001d;
            public const int edt_LastName = 0x7f08001e;
            public const int edt_Make = 0x7f08001f;
            public const int edt_Model = 0x7f080020;
            public const int edt_Note = 0x7f080021;
            public const int edt_OrderId = 0x7f080022;
            public const int grid = 0x7f080023;
            public const int image = 0x7f080024;
            public const int img_cellImg = 0x7f080025;
            public const int img_DraftDelete = 0x7f080026;
            public const int img_Hint = 0x7f080027;
            public const int img_OrderDelete = 0x7f080028;
            public const int img_OrderMail = 0x7f080029;
            public const int img_ReviewPhoto = 0x7f08002a;
            public const int imgv_right = 0x7f08002b;
            public const int lbl_CarrierName = 0x7f08002c;
            public const int lbl_ContactNumber = 0x7f08002d;
            public const int lbl_DeliveryDate = 0x7f08002e;
            public const int lbl_DriverName = 0x7f08002f;
            public const int lbl_EmailAddress = 0x7f080030;
            public const int lbl_FirstName = 0x7f080031;
            public const int lbl_GeoTagging = 0x7f080032;
            public const int lbl_LastName = 0x7f080033;
            public const int lbl_Make = 0x7f080034;
            public const int lbl_Model = 0x7f080035;
            public const int lbl_PickUpDate = 0x7f080036;
            public const int lbl_ReviewDeliveryPhotos = 0x7f080037;
            public const int lbl_ReviewPickupPhotos = 0x7f080038;
            public const int lbl_UserEmail = 0x7f080039;
            public const int lbl_UserName = 0x7f08003a;
            public const int ll_AllOrders = 0x7f08003b;
            public const int ll_Delivery = 0x7f08003c;
            public const int ll_DeliveryPhotoCell = 0x7f08003d;
            public const int ll_DraftRow = 0x7f08003e;
            public const int ll_FeedBack = 0x7f08003f;
            public const int ll_Footer = 0x7f080040;
            public const int ll_GeoTag = 0x7f080041;
            public const int ll_Header = 0x7f080042;
            public const int ll_OrderRow = 0x7f080043;
            public const int ll_PendingOrderRow = 0x7f080044;
            public const int ll_PhotoCell = 0x7f080045;
            public const int ll_PickUp = 0x7f080046;
            public const int ll_ReviewDeliveryPhotos = 0x7f080047;
            public const int ll_ReviewPhoto = 0x7f080048;
            public const int ll_ReviewPickupPhotos = 0x7f080049;
            public const int ll_ReviewVehicleRow = 0x7f08004a;
            public const int ll_RightBtn = 0x7f08004b;
            public const int ll_Stages = 0x7f08004c;
            public const int ll_Tabs = 0x7f08004d;
            public const int ll_Thumbnails = 0x7f08004e;
            public const int ll_UserInfo = 0x7f08004f;
            public const int ll_VehicleRow = 0x7f080050;
            public const int lst_drafts = 0x7f080051;
            public const int lst_orders = 0x7f080052;
            public const int lstPickupReview = 0x7f080053;
            public const int one = 0x7f080054;
            public const int resacan = 0x7f080055;
            public const int retake = 0x7f080056;
            public const int scroll_AllOrders = 0x7f080057;
            public const int scroll_ReviewDeliveryPhotos = 0x7f080058;
            public const int scroll_ReviewPickupPhotos = 0x7f080059;
            public const int seletction = 0x7f08005a;
            public const int tag = 0x7f08005b;
            public const int three = 0x7f08005c;
            public const int two = 0x7f08005d;
            public const int txt_cellLocationName = 0x7f08005e;
            public const int txt_cellNote = 0x7f08005f;
            public const int txt_comments = 0x7f080060;
            public const int txt_Delivery = 0x7f080061;
            public const int txt_DraftName = 0x7f080062;
            public const int txt_FeedBack = 0x7f080063;
            public const int txt_GeneralTitle = 0x7f080064;
            public const int txt_GeoTagging = 0x7f080065;
            public const int txt_HintDescription = 0x7f080066;
            public const int txt_HintLocationName = 0x7f080067;
            public const int txt_InspectionTitle = 0x7f080068;
            public const int txt_Instruction = 0x7f080069;
            public const int txt_NoDrafts = 0x7f08006a;
            public const int txt_OrderName = 0x7f08006b;
            public const int txt_PendingOrderId = 0x7f08006c;
            public const int txt_PendingReports = 0x7f08006d;
            public const int txt_ProfileTitle = 0x7f08006e;
            public const int txt_ReviewDeliveryDate = 0x7f08006f;
            public const int txt_ReviewPhotoName = 0x7f080070;
            public const int txt_ReviewPickupDate = 0x7f080071;
            public const int txt_ReviewVehicleName = 0x7f080072;
            public const int txt_SplashTitle = 0x7f080073;
            public const int txt_Stage = 0x7f080074;
            public const int txt_stage2 = 0x7f080075;
            public const int txt_Stage_2 = 0x7f080076;
            public const int txt_Title = 0x7f080077;
            public const int txt_UserEmail = 0x7f080078;
            public const int txt_UserName = 0x7f080079;
            public const int txt_VehicleName = 0x7f08007a;
            public const int txtPickUp = 0x7f08007b;
            public const int vehiclelist = 0x7f08007c;
        }

        public partial class Layout
        {
            public const int cell_delivery_photo = 0x7f0b001d;
            public const int cell_photo = 0x7f0b001e;
            public const int DraftListView = 0x7f0b001f;
            public const int hint_view = 0x7f0b0020;
            public const int inspection_list_view = 0x7f0b0021;
            public const int order_detail_list_view = 0x7f0b0022;
            public const int PhotosView = 0x7f0b0023;
            public const int PickupReview = 0x7f0b0024;
            public const int row_draft = 0x7f0b0025;
            public const int row_order = 0x7f0b0026;
            public const int row_pending_order = 0x7f0b0027;
            public const int row_review_photo = 0x7f0b0028;
            public const int row_review_vehicle = 0x7f0b0029;
            public const int row_vehicle = 0x7f0b002a;
            public const int SelectYourVehicleView = 0x7f0b002b;
            public const int SplashView = 0x7f0b002c;
            public const int UserProfileView = 0x7f0b002d;
            public const int VehicleInfoView = 0x7f0b002e;
            public const int view_addnotes = 0x7f0b002f;
            public const int view_carrierInfo = 0x7f0b0030;
            public const int view_deliveryCarrierInfo = 0x7f0b0031;
            public const int view_deliveryUploadPhoto = 0x7f0b0032;
        }

        public partial class Menu
        {
            public const int camera_button_popup = 0x7f0c0000;
            public const int select_photo_view_popup_menu = 0x7f0c0001;
            public const int settingsMenu = 0x7f0c0002;
        }

        public partial class String
        {
            public const int app_name = 0x7f100000;
        }

        public partial class Style
        {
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
            public const int file_paths = 0x7f130000;
        }
    }
}
#pragma warning restore 1591
