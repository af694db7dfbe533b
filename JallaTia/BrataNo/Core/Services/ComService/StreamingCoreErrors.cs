/*
 * Numeric error codes from the streaming core, grouped by hex range. The core codes start at
 * ErrorBase, and a COM-layer range runs from ErrorBaseCom up to ErrorMax inclusive. Ok is zero.
 */
namespace BrataNo.Core.Services.ComService
{
	internal static class StreamingCoreErrors
	{
		/// <summary>
		/// A check such as code &gt;= ErrorBase &amp;&amp; code &lt;= ErrorMax covers every listed
		/// code except Ok. For example, 0x2600 passes it because 0x2000 &lt;= 0x2600 &lt;= 0x4FFF.
		/// </summary>
		public const int ErrorBase = 0x00002000;
		public const int ErrorBaseCom = 0x00004000;
		public const int ErrorMax = 0x00004FFF;

		public const int AmeNotInitialized					= 0x00002205;
		public const int ApmAppLaunchAlready = 0x00002248;

		/// <summary>
		/// Token and provider lookup codes sit in the 0x26xx block.
		/// </summary>
		public const int TokNotFound						= 0x00002600;
		public const int ProviderNotFound					= 0x00002605;
		/// <summary>
		/// There is one initialization-failure code per subsystem in the 0x28xx block. The values
		/// are hex, so 0x2809 is followed by 0x2810 and the list is not contiguous.
		/// </summary>
		public const int InitFailSettings					= 0x00002808;
		public const int SettingsClientId					= 0x00002809;
		public const int InitFailLog						= 0x00002810;
		public const int InitFailResources					= 0x00002811;
		public const int InitFailOffline					= 0x00002812;
		public const int InitFailCis						= 0x00002813;
		public const int InitFailNts						= 0x00002814;
		public const int InitFailDps						= 0x00002815;
		public const int InitFailCfs						= 0x00002816;
		public const int InitFailAcb						= 0x00002817;
		public const int InitFailCcm						= 0x00002818;
		public const int InitFailApm						= 0x00002819;
		public const int InitFailLsm						= 0x00002820;
		public const int InitFailCae						= 0x00002821;
		public const int InitFailCacheSettings				= 0x00002822;

		/// <summary>
		/// InternalError equals ErrorBaseCom, so the COM range begins with it.
		/// </summary>
		public const int InternalError						= 0x00004000;
		public const int NotInitialized						= 0x00004001;
		public const int AlreadyInitialized					= 0x00004002;

		/// <summary>
		/// Client lifecycle codes occupy 0x401x and application codes occupy 0x402x, mirroring the
		/// StreamingCoreStatus steps.
		/// </summary>
		public const int ClientNotInitialized				= 0x00004010;
		public const int ClientInitialized					= 0x00004011;
		public const int ClientInitializing					= 0x00004012;
		public const int ClientUninitializing				= 0x00004013;

		public const int AppsNotInitialized					= 0x00004020;
		public const int AppsInitialized					= 0x00004021;
		public const int AppsInitializing					= 0x00004022;
		public const int AppsUninitializing					= 0x00004023;
		public const int AppsNotUninitialized				= 0x00004024;

		public const int Ok									= 0;
	}
}
