/*
 * Declares permission claim names as string constants and builds two lookup tables from them when
 * the type initializes. Each permission constant carries three attributes: a legacy GUID, a claim
 * level and a client section. The four role constants at the top carry none. A reflection query
 * reads the class's own public constants, pairs each string value with its LegacyPermissionId
 * attribute, and freezes the pairs into a claim-to-GUID map. The reverse GUID-to-claim map is then
 * built from that first map. Adding a permission therefore means adding one attributed constant,
 * and both maps include it with no other edits.
 */
using Weltetor.Wildcat.Shared.Attributes;
using Weltetor.Wildcat.Shared.Models.Permissions;
using System;
using System.Collections.Frozen;
using System.Linq;
using System.Reflection;

namespace
	Weltetor.Wildcat.Shared.Services.Permissions
{
	/// <summary>
	/// Holds only constants and two readonly maps, so its only work runs in the type initializer.
	/// Reading a constant such as Claims.Products is compiled into the caller as a literal and does
	/// not start that work. Reading either map does start it, no later than the first such read. If
	/// building the maps fails, for example on a duplicate key or a non-string constant, that read
	/// fails with a TypeInitializationException, and so does every later read of a map.
	/// </summary>
	public static class Claims
	{
		/// <summary>
		/// Role names with no attributes. GetCustomAttribute returns null for each of them, so the
		/// filter below drops all four. LegacyPermissionIdsByClaim has no "owner" key, and
		/// ClaimsByLegacyPermissionId never yields a role name.
		/// </summary>
		public const string Owner = "owner";
		public const string TenantAdmin = "tenantadmin";
		public const string OutletAdmin = "outletadmin";
		public const string Member = "member";

        #region Group: Cloud
        /// <summary>
        /// Every attributed constant follows this pattern. The string value becomes the key of
        /// LegacyPermissionIdsByClaim, and the GUID in LegacyPermissionId becomes its value.
        /// ClaimLevel and ClientSectionType travel with the field but are not read by the
        /// map-building code in this class. Each value is the member name in lower case, and the
        /// maps use the default ordinal, case-sensitive string comparer. So a lookup of "products"
        /// succeeds and a lookup of "Products" does not.
        /// </summary>
        [LegacyPermissionId("2058c00d-bc7c-48f3-b584-e9170e847e44")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudAdmin)]
        public const string Products = "products";

        [LegacyPermissionId("18b96aee-62c1-46fe-9464-5527fd526a62")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudAdmin)]
        public const string Reports = "reports";

        /// <summary>
        /// Same Outlet level and CloudAdmin section as the rest of this region. Only the string and
        /// the GUID distinguish one entry from another in the maps.
        /// </summary>
        [LegacyPermissionId("e53fca77-497d-4020-81d2-a939efe9616d")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudAdmin)]
        public const string Hardware = "hardware";

        [LegacyPermissionId("09a2ba81-36f5-483e-820d-5f86288f5d8a")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudAdmin)]
        public const string Tables = "tables";

        [LegacyPermissionId("e7c2e80a-3235-405e-b977-d3d37a5fd676")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudAdmin)]
        public const string Settings = "settings";

        [LegacyPermissionId("576db927-ffe4-4c6a-bf13-afac30af3ce6")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudAdmin)]
        public const string Licenses = "licenses";

        [LegacyPermissionId("a99943e1-6171-4b65-ad98-30247c30a793")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudAdmin)]
        public const string GetVoucherBasis = "getvoucherbasis";

        /// <summary>
        /// A separate entry from GetVoucherBasis, with its own string and GUID. In the maps built
        /// here, nothing ties the two together, so holding one says nothing about the other within
        /// this class.
        /// </summary>
        [LegacyPermissionId("98f53892-5c7f-49bd-b446-805cf5cf2507")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudAdmin)]
        public const string GetOwnVoucherBasis = "getownvoucherbasis";

        [LegacyPermissionId("2eba5e77-617d-4179-8d9a-bacd2881cc35")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudAdmin)]
        public const string PublishVoucherBasis = "publishvoucherbasis";

        [LegacyPermissionId("26d0d310-32b5-4445-b89e-6a75d1c8cd7c")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudAdmin)]
        public const string ManageIntegration = "manageintegration";

        [LegacyPermissionId("d3e10b10-c8af-4573-9e64-d878c4352559")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudAdmin)]
        public const string SendExistingOrdersToIntegration = "sendexistingorderstointegration";

        /// <summary>
        /// PosManageProduct in the POS region has a similar name but is a different string with a
        /// different GUID. The two are unrelated keys in both maps.
        /// </summary>
        [LegacyPermissionId("68d35f06-69bb-4c9b-a598-2a3613bd7b20")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudAdmin)]
        public const string ManageProduct = "manageproduct";

        [LegacyPermissionId("702b875c-0dc9-45b9-9bea-8173c6e73a01")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudAdmin)]
        public const string ManageOutletProducts = "manageoutletproducts";

        [LegacyPermissionId("1b2795ef-ded5-4a31-9d8a-f479cc84f2cc")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudAdmin)]
        public const string ManageStocks = "managestocks";
        #endregion

        #region Group: POS
        /// <summary>
        /// Starts the POS section. Like CloudAdmin entries, these are Outlet level. Claim strings
        /// must be unique across every region, not just within one, because all regions feed a
        /// single dictionary keyed by the string. A repeat anywhere makes ToFrozenDictionary throw
        /// during type initialization.
        /// </summary>
        [LegacyPermissionId("5f29b9f5-410f-452c-8575-1780cc0c133b")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string AuditLogRead = "auditlogread";

        [LegacyPermissionId("1013aaa4-a135-4454-887f-fef8f48c595b")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string PreviewPrintCheck = "previewprintcheck";

        [LegacyPermissionId("b963d00e-474f-43a0-85af-da795de9b6eb")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string PrintReceiptCopy = "printreceiptcopy";

        [LegacyPermissionId("b90d6315-aa42-481e-a0c4-6ad6be86c886")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string SplitCheck = "splitcheck";

        [LegacyPermissionId("22c17040-62cc-4fdd-9c87-02e3f4c61037")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string SplitPreviewPrintCheck = "splitpreviewprintcheck";

        /// <summary>
        /// DeleteCheck and DeleteCheckItem, like the ticketed and pre-printed variants further
        /// down, are independent keys. Granting or looking up one does not involve the others in
        /// this class.
        /// </summary>
        [LegacyPermissionId("d1667759-dcef-4493-a93d-e09bf1ec181c")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string DeleteCheck = "deletecheck";

        [LegacyPermissionId("6392dbd8-acc7-4c3c-ac3c-4900d159573a")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string DeleteCheckItem = "deletecheckitem";

        [LegacyPermissionId("f45de32b-0290-4115-9b44-f0e14afcee95")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string MoveCheckToDifferentTable = "movechecktodifferenttable";

        [LegacyPermissionId("f2999007-b1a6-47e1-af7d-3fc83aa25849")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string BulkDeleteCheck = "bulkdeletecheck";

        /// <summary>
        /// The string is the plain lower-cased name, like its neighbours. Renaming the member
        /// without changing the literal leaves the map key unchanged.
        /// </summary>
        [LegacyPermissionId("c93578b8-00cb-4dfd-ae46-cda3ac3387bc")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string Repurchase = "repurchase";

        [LegacyPermissionId("b24087b9-f72e-406b-b5f5-8ae2c798fc64")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string RemoveInstallment = "removeinstallment";

        [LegacyPermissionId("01d09a93-af8d-4881-9c45-ec5232b13990")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string ReduceOrRemoveBongedCheckRows = "reduceorremovebongedcheckrows";

        [LegacyPermissionId("627ce70a-98b2-44dc-ae82-5bb95bae529e")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string GiveOpenPrice = "giveopenprice";

        [LegacyPermissionId("1469bae8-0a7e-4512-b00c-4956c30f5f8f")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string ChangePriceOnCheckRow = "changepriceoncheckrow";

        [LegacyPermissionId("0e8bda37-2d0c-49c4-800a-0b9143654d73")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string AddDiscountInPercent = "adddiscountinpercent";

        /// <summary>
        /// Still Outlet level and POS section. The attribute arguments for this whole region are
        /// identical, so the map entries differ only by string and GUID.
        /// </summary>
        [LegacyPermissionId("a6bad71b-8cd1-499d-8b82-fe4fc916e592")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string OpenCashDrawer = "opencashdrawer";

        [LegacyPermissionId("7a8389b7-8ba7-4b7f-8159-4237f3bc52d5")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string WithdrawalsAndDeposits = "withdrawalsanddeposits";

        [LegacyPermissionId("4b3fe64e-65a5-4061-872b-3eb343961d68")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string LocalSettings = "localsettings";

        [LegacyPermissionId("66f68401-606f-410f-8a93-e37bcddce5f6")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string ClockOutOtherUsers = "clockoutotherusers";

        [LegacyPermissionId("49cd5af7-cdbd-4b13-a849-bf54440e4cf8")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string ChangeStockQuantityAndOrderPoint = "changestockquantityandorderpoint";

        [LegacyPermissionId("ce10a2d5-890d-4fcf-a871-d126fb44e230")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string ReactivateGiftCards = "reactivategiftcards";

        [LegacyPermissionId("63655725-26e3-4858-b0af-0db41b8f2e33")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string ReactivateCustomerCards = "reactivatecustomercards";

        [LegacyPermissionId("6cbc339d-d141-4488-b737-8d83afeac266")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string GovernmentControl = "governmentcontrol";

        /// <summary>
        /// Paired with SeeOthersEarlierChecks below. The two are distinct claims with distinct
        /// GUIDs, and neither string contains the other as a key.
        /// </summary>
        [LegacyPermissionId("9ab75b49-2742-4f2a-b7e6-1eab60c84702")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string SeeYourOwnEarlierChecks = "seeyourownearlierchecks";

        [LegacyPermissionId("4ec02aaa-f4bc-4553-a617-ce42a2cad37a")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string SeeOthersEarlierChecks = "seeothersearlierchecks";

        [LegacyPermissionId("9030a6f3-b084-43aa-8e75-db21c271637d")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string OpenTrashcan = "opentrashcan";

        [LegacyPermissionId("54c6152e-8eca-405b-ad39-055614b808ee")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string RefundOrder = "refundorder";

        /// <summary>
        /// The ticketed-check and pre-printed-check claims form two pairs, each pair a whole-check
        /// claim plus an item claim. All four are separate entries, and the strings differ only in
        /// the middle word.
        /// </summary>
        [LegacyPermissionId("b642c5cb-c248-4074-b790-0578172d0419")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string DeleteTicketedCheck = "deleteticketedcheck";

        [LegacyPermissionId("c7857f82-d8da-429a-9a9a-49936cf18e57")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string DeleteTicketedCheckItem = "deleteticketedcheckitem";

        [LegacyPermissionId("8794000d-7528-4a8a-afc5-fee5e6f7d7f0")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string DeletePrePrintedCheck = "deletepreprintedcheck";

        [LegacyPermissionId("b91f653c-c22a-435d-aab8-749db3652684")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string DeletePrePrintedCheckItem = "deletepreprintedcheckitem";

        [LegacyPermissionId("a64cac91-3dc0-443d-9e4a-0e61738366cf")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string PosSettings = "possettings";

        /// <summary>
        /// PosAdmin is a claim of its own at Outlet level. In this class it is just another key and
        /// grants no other entry.
        /// </summary>
        [LegacyPermissionId("540bd5f5-fbf2-46a5-8f64-301dc1061a25")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string PosAdmin = "posadmin";

        [LegacyPermissionId("b855976f-f3b3-4933-8035-9127214f0a92")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string PosManageProduct = "posmanageproduct";

        [LegacyPermissionId("3006dc0d-7e2e-481a-af8a-93b562dd3e09")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string PosManageStocks = "posmanagestocks";

        [LegacyPermissionId("1fd2893f-67ee-4de4-8839-b8dd5f5c226f")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string AddTipsOnOrder = "addtipsonorder";

        [LegacyPermissionId("6636d550-8750-48bb-8f2c-ada95dd40ac2")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string PosManageGiftCards = "posmanagegiftcards";

        [LegacyPermissionId("83c14f32-dfde-4d51-9562-8999fe07e365")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string PosManageCashInOut = "posmanagecashinout";

        [LegacyPermissionId("b6732e84-24e9-483c-ad1b-5ed911913ff0")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string PosManagePrepaidWallets = "posmanageprepaidwallets";

        /// <summary>
        /// CreateCompany, EditCompany and ManageCompanyMember in the tenant region are separate
        /// strings with separate GUIDs. The Pos prefix is part of the key here.
        /// </summary>
        [LegacyPermissionId("b4b68f2b-e7b8-4e8d-a732-f170a6982e00")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string PosCreateCompany = "poscreatecompany";

        [LegacyPermissionId("a2bb4b13-064e-446b-890d-3a678e704c2a")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string PosEditCompany = "poseditcompany";

        [LegacyPermissionId("c67bd2b9-113a-4730-8f10-daa2d58570ab")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string PosManageCompanyMember = "posmanagecompanymember";

        [LegacyPermissionId("2101acea-f262-499c-84b1-b811accc7523")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string PosManageOtherOwnerCheck = "posmanageotherownercheck";

        /// <summary>
        /// The section attribute is the same POS value as the rest of the region. Only
        /// LegacyPermissionId matters to the maps below.
        /// </summary>
        [LegacyPermissionId("6d28f152-1dd1-43d3-af15-f62670281fc8")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string PosChangeCheckOwner = "poschangecheckowner";

        [LegacyPermissionId("a0b95bef-21cd-4acb-886a-c5e66a62b6c8")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string PosManageGuestGroups = "posmanageguestgroups";

        /// <summary>
        /// This GUID must also differ from every other GUID in the class. The reverse map uses
        /// GUIDs as keys, and a duplicate makes its ToFrozenDictionary call throw an
        /// ArgumentException.
        /// </summary>
        [LegacyPermissionId("d35b7b24-4f98-11ed-a483-38f3ab48381a")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.POS)]
        public const string AddCustomDiscount = "addcustomdiscount";
        #endregion

        #region Group: Ordermanager
        /// <summary>
        /// The only entry in its section. It still follows the three-attribute pattern so that the
        /// reflection query picks it up.
        /// </summary>
        [LegacyPermissionId("5b8de779-f145-451a-8059-8ce91ba12d88")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.Ordermanager)]
        public const string AcceptOrDeclineOrders = "acceptordeclineorders";
        #endregion

        #region Grouo: Express
        /// <summary>
        /// Express section, Outlet level. The admin and settings entries are independent keys.
        /// </summary>
        [LegacyPermissionId("fd76dc53-1360-4bba-b8b7-a0140be10f88")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.Express)]
        public const string ExpressSettings = "expresssettings";

        [LegacyPermissionId("4aeae29a-2668-4c61-8f91-33009268380f")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.Express)]
        public const string ExpressAdmin = "expressadmin";
        #endregion

        #region Grouo: KDS
        /// <summary>
        /// KDS section, Outlet level, with the same settings/admin split as the Express section.
        /// </summary>
        [LegacyPermissionId("47c4ca00-cd20-404a-8906-95cb2977d050")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.KDS)]
        public const string KdsSettings = "kdssettings";

        [LegacyPermissionId("7220ed1c-9fc5-4cee-ac70-1e9eca444dc8")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.KDS)]
        public const string KdsAdmin = "kdsadmin";
        #endregion

        #region Cloud Tenant Admin
        /// <summary>
        /// ClaimType.Tenant and ClaimType.Outlet are joined with a bitwise OR into one ClaimLevel
        /// argument. The attribute receives the combined value rather than two attribute instances.
        /// ManageAccounting and ManagePreOrders below use the same combination, and the other
        /// tenant entries give Tenant alone.
        /// </summary>
        [LegacyPermissionId("69875206-d89d-486d-b6e2-e869b98abec6")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant | Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string ViewAnalytics = "viewanalytics";

        /// <summary>
        /// Tenant level only, unlike ViewAnalytics above. The maps built at the end ignore
        /// ClaimLevel, so both kinds of entry appear in them the same way.
        /// </summary>
        [LegacyPermissionId("9236e702-91c4-4233-b4e8-ea442888b7e5")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string CreateProducts = "createproducts";

        [LegacyPermissionId("ee1c5e66-5693-424b-9916-d5b98ea0f87d")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string EditDeleteProducts = "editdeleteproducts";

        [LegacyPermissionId("fa113415-3bee-4275-a7af-bc7011b50495")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string ManageMenuGroups = "managemenugroups";

        [LegacyPermissionId("9418a8d4-b23e-41a3-8723-e7553030d718")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string ManageIngredients = "manageingredients";

        /// <summary>
        /// Same Tenant level and CloudTenantAdmin section as its neighbours. Only the string and
        /// the GUID set it apart in the maps.
        /// </summary>
        [LegacyPermissionId("8d0ce026-aa21-411e-a5f7-0d6ff1d0ac18")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string ManageCourses = "managecourses";

        [LegacyPermissionId("a2086df3-44bc-45f0-8114-3ca37de2bc00")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string ManageAddOnGroups = "manageaddongroups";

        [LegacyPermissionId("1938deb3-858d-47ad-b33b-4fc68928d09b")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string ManageUpSellGroups = "manageupsellgroups";

        [LegacyPermissionId("31490069-3895-40fb-a894-06485597d671")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string ManageAdvancePricing = "manageadvancepricing";

        [LegacyPermissionId("bd036b19-4953-4f73-9f05-13c14df05f5c")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string ManageTicketDestinations = "manageticketdestinations";

        /// <summary>
        /// Another entry combining both levels with OR, like ViewAnalytics. Its map entries look no
        /// different from those of Tenant-only claims.
        /// </summary>
        [LegacyPermissionId("4f1fbcb3-9989-4e10-9f7a-d01904c7e884")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant | Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string ManageAccounting = "manageaccounting";

        [LegacyPermissionId("f79ff1fa-c1d9-492c-9f4c-4f45b759066a")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string ManageDiscounts = "managediscounts";

        [LegacyPermissionId("cc102589-bfff-41b2-9895-ced87bc1e589")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant | Shared.Services.Permissions.ClaimType.Outlet)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string ManagePreOrders = "managepreorders";

        /// <summary>
        /// The string is the lower-cased member name, like every other permission here. It is
        /// compared ordinally, so the casing of the name does not carry into lookups.
        /// </summary>
        [LegacyPermissionId("15711ae0-6469-4186-8f7f-7ce101eeef26")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string MoveAdyenTerminals = "moveadyenterminals";

        [LegacyPermissionId("588e4c6d-e774-47c8-8aa5-912d60db864a")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string CreateCompany = "createcompany";

        [LegacyPermissionId("5c1d29f6-7879-4f7d-a112-4fb5aecd2c64")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string EditCompany = "editcompany";

        [LegacyPermissionId("30a03e07-15da-495c-aa24-80007f99675f")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string DeleteCompany = "deletecompany";

        /// <summary>
        /// ManageGuestGroups below and PosManageGuestGroups in the POS region are distinct keys
        /// with distinct GUIDs, even though the names differ only by prefix.
        /// </summary>
        [LegacyPermissionId("b10990ac-175a-44ad-9ed8-0d71e98ee861")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string ManageCompanyMember = "managecompanymember";

        [LegacyPermissionId("033d8804-dd23-4f89-abef-53c8615fb590")]
        [ClaimLevel(Shared.Services.Permissions.ClaimType.Tenant)]
        [ClientSectionType(PermissionClientSectionTypes.CloudTenantAdmin)]
        public const string ManageGuestGroups = "manageguestgroups";
        #endregion

        /// <summary>
        /// Built once during type initialization. GetFields with Public and Static returns every
        /// public static field of Claims, including this map and the reverse one. IsLiteral keeps
        /// only const fields, which drops the two readonly maps. GetRawConstantValue returns the
        /// boxed constant, and the cast requires every public const to be a string, or it throws.
        /// The second Where discards fields whose attribute lookup is null. Example: the Products
        /// field becomes the tuple ("products", its attribute), giving the entry "products" mapped
        /// to that attribute's Id.
        /// </summary>
        public static readonly FrozenDictionary<string, Guid> LegacyPermissionIdsByClaim = typeof(Claims)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(field => field.IsLiteral)
            .Select(field => (Claim: (string)field.GetRawConstantValue(), Attribute: field.GetCustomAttribute<LegacyPermissionIdAttribute>()))
            .Where(i => i.Attribute is not null)
            .ToFrozenDictionary(i => i.Claim, i => i.Attribute.Id);

        /// <summary>
        /// Must stay declared after LegacyPermissionIdsByClaim. Static field initializers run in
        /// textual order, so swapping the two would call ToFrozenDictionary on a field that is
        /// still null. Each pair is flipped, so the GUID in i.Value becomes the key and the claim
        /// in i.Key the value. A GUID shared by two claims passes the first map but throws here.
        /// When both succeed, the two maps hold the same number of entries.
        /// </summary>
        public static readonly FrozenDictionary<Guid, string> ClaimsByLegacyPermissionId = LegacyPermissionIdsByClaim.ToFrozenDictionary(i => i.Value, i => i.Key);
    }
}
