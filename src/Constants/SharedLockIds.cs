/*
 * Fixed Guid identifiers, one per named lock. Most are grouped by area into EF migration, custom
 * migration and message-queue data migration entries, though not every area has all three. The
 * class holds 33 fields in all.
 */
namespace Weltetor.Wildcat.Shared.Constants
{
    public static class SharedLockIds
    {
        /// <summary>
        /// These are static readonly because a Guid cannot be a const; each string is parsed once,
        /// when the type is initialised. Changing a value gives that lock a new identifier.
        /// </summary>
        public static readonly Guid MessageQueueMigration = new("7f2201ce-a8b0-4a7a-a449-a1c805426fa7");
        public static readonly Guid CoreEFMigration = new("021d522f-7804-41c2-b787-6c55ef3287cd");
        public static readonly Guid CoreCustomMigration = new("9100d300-5c69-4f73-b8ce-e54dd19fa231");
        /// <summary>
        /// The voucher area follows the full pattern of an EF entry, a custom entry and a
        /// message-queue data entry.
        /// </summary>
        public static readonly Guid VoucherEFMigration = new("ae6300b5-7390-46e2-b0e4-b2bce5508038");
        public static readonly Guid VoucherCustomMigration = new("bfdc923a-fb0d-4e02-801c-5c9ccb400650");
        public static readonly Guid MessageQueueVoucherDataMigration = new("77d4d904-2041-4a80-b050-16d89ef19949");
        public static readonly Guid TemplateEFMigration = new("43ac38f5-1a74-4151-bb8d-c3a29c21cd94");
        public static readonly Guid TemplateCustomMigration = new("b56855a2-4f00-4bda-a56c-e96d79fd187a");
        public static readonly Guid MessageQueueTemplateDataMigration = new("aca33bde-2249-42f4-a2ca-1fd7e1fdf2e6");
        public static readonly Guid CardEFMigration = new("7c0f5e91-f33a-458e-a8c0-702164b1c642");
        public static readonly Guid CardCustomMigration = new("c21db2fe-b69e-4883-92d1-ccf2df41ae77");
        public static readonly Guid MessageQueueCardDataMigration = new("8a961316-7f20-40cb-a72a-53e8f7c5a8a7");
        public static readonly Guid NotificationEFMigration = new("00b99d39-68f9-4ef2-837a-7690e811ef62");
        public static readonly Guid NotificationCustomMigration = new("ec8f0843-67f6-4c58-868a-e4c740c4641d");
        public static readonly Guid MessageQueueNotificationDataMigration = new("85d6d1ba-7dfd-4608-a396-d4ecb1df75e8");
        public static readonly Guid UserEFMigration = new("61a3a57d-d3ac-49df-ab76-1c7edf8b9257");
        public static readonly Guid UserCustomMigration = new("55b201ba-7d09-4756-ade4-82e36879e11b");
        public static readonly Guid MessageQueueUserDataMigration = new("97a80b3d-9090-41a2-bf6f-4633803c9ef2");
        public static readonly Guid TestEFMigration = new("1ae642d1-3a30-4ada-95b2-801b99566945");
        public static readonly Guid TestCustomMigration = new("ae902adf-b164-4d3b-99fb-2db13cace88d");
        public static readonly Guid MessageQueueTestDataMigration = new("71dab5ef-bfdb-49fb-a593-44e20d7207d2");
        public static readonly Guid StarCloudEFMigration = new("f3e71723-6ae1-4a73-b951-c55aac39d144");
        public static readonly Guid StarCloudCustomMigration = new("56029de6-7f92-4cd2-87b6-b97e1b3b4edb");
        public static readonly Guid MessageQueueStarCloudDataMigration = new("d58df512-1ef1-4ed5-91b3-48652300203c");
        public static readonly Guid ArchiveEFMigration = new("5bf88dfc-e021-4abf-8d26-c34144675bdd");
        public static readonly Guid ArchiveCustomMigration = new("a001a460-7bf8-4058-996e-c7f4f0569311");
        public static readonly Guid MessageQueueArchiveDataMigration = new("0ce3f5ea-7df3-47cf-8aeb-54d8dde1139e");
        /// <summary>
        /// Reporting has EF and custom entries but no message-queue data entry.
        /// </summary>
        public static readonly Guid ReportingEFMigration = new("d6f12f7a-2b49-41a4-95c3-90454b57c9cb");
        public static readonly Guid ReportingCustomMigration = new("8a469b51-cc67-4487-a206-f1f51b9824fb");
        /// <summary>
        /// This is the only name here that does not refer to a migration.
        /// </summary>
        public static readonly Guid OutletClientLastOnlineUpdate = new("a90df6b3-d80e-4fd6-8c16-2a31bf8753e4");
        public static readonly Guid LicenseEFMigration = new("62e53b33-6b31-478f-9f73-49392c2485da");
        public static readonly Guid LicenseCustomMigration = new("80891f56-0104-4ad0-ac39-a4260a6f9f68");
        /// <summary>
        /// Media appears only as a message-queue data entry.
        /// </summary>
        public static readonly Guid MessageQueueMediaDataMigration = new("f147198f-f3bd-4e6d-86e1-a08088552fea");
    }
}
