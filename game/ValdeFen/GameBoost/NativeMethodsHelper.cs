/*
 * Routes each GameBoost native call through a lazily created instance whose methods forward their
 * arguments unchanged to private extern declarations. A resolver registered in the static
 * constructor decides where the GameBoost import binds: to symbols the running program exports
 * when Init was given true, otherwise to the runtime's normal search by library name. The runtime
 * binds each import on its first call and keeps that binding, so Init has to run before the first
 * wrapper call for its choice to take effect.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ValdeFen.GameBoost
{
    /// <summary>
    /// Declares the GameBoost native functions. They are imported from the "GameBoost" library, or,
    /// when Init asks for static linking (iPhone, XBOX360), from the program itself ("__Internal").
    /// A missing library makes the first call throw, which PlatformSupported catches.
    /// </summary>
    public class NativeMethodsHelper
    {
        /// <summary>
        /// The resolver compares against this same constant, so the name only has to change here.
        /// </summary>
        private const string LibraryName = "GameBoost";

        /// <summary>
        /// The instance holds no fields. It exists so that every call goes through Instance, which
        /// runs Init first when needed.
        /// </summary>
        private static NativeMethodsHelper _instance;
        /// <summary>
        /// ResolveLibrary reads this when an import is first bound, not when Init sets it.
        /// </summary>
        private static bool _staticallyLinked = false;

        /// <summary>
        /// Runs before Init or Instance is first used, and so before any extern call, because
        /// Native is reachable only through the instance methods. The runtime accepts one resolver
        /// per assembly and throws if a second one is set for it.
        /// </summary>
        static NativeMethodsHelper()
        {
            NativeLibrary.SetDllImportResolver(typeof(NativeMethodsHelper).Assembly, ResolveLibrary);
        }

        /// <summary>
        /// Returning IntPtr.Zero hands the lookup back to the runtime's default probing. Any other
        /// library name, and GameBoost when not statically linked, then loads by name as usual.
        /// </summary>
        private static IntPtr ResolveLibrary(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
        {
            // With the main program's handle, each GameBoost entry point resolves against symbols
            // the executable itself exports.
            if (libraryName == LibraryName && _staticallyLinked)
                return NativeLibrary.GetMainProgramHandle();
            return IntPtr.Zero;
        }

        /// <summary>
        /// Calling Init again replaces the flag and the instance, but imports that are already
        /// bound keep the library they were bound to.
        /// </summary>
        public static void Init(bool staticallyLinked)
        {
            _staticallyLinked = staticallyLinked;
            _instance = new NativeMethodsHelper();
        }

        /// <summary>
        /// The helper for the dynamic library unless Init chose otherwise.
        /// </summary>
        public static NativeMethodsHelper Instance
        {
            get
            {
                // Without an earlier Init, the first access chooses the dynamic library. For
                // example, Instance.GameBoost_NOP() called before Init(true) binds to the
                // GameBoost library by name.
                if (_instance == null)
                    Init(false);
                return _instance;
            }
        }

        /// <summary>
        /// This call takes no arguments, so it is the lightest call that makes the runtime bind the
        /// library.
        /// </summary>
        public int GameBoost_NOP() { return Native.GameBoost_NOP(); }
        public int GameBoost_Unity_Init(int platform) { return Native.GameBoost_Unity_Init(platform); }
        /// <summary>
        /// Each string goes with a separate int length that the caller supplies; nothing here
        /// measures it or checks it against the string.
        /// </summary>
        public int GameBoost_Unity_SetPlatformData(string osVersion, int osVersionLength, string deviceId, int deviceIdLength, long deviceData,
                                                   int screenWidth, int screenHeight, string fileVersion, int fileVersionLength)
        { return Native.GameBoost_Unity_SetPlatformData(osVersion, osVersionLength, deviceId, deviceIdLength, deviceData, screenWidth, screenHeight, fileVersion, fileVersionLength); }
        public int GameBoost_SetPlatformLanguage(string language, int length) { return Native.GameBoost_SetPlatformLanguage(language, length); }
        public int GameBoost_SetPlatformCountry(string country, int length) { return Native.GameBoost_SetPlatformCountry(country, length); }
        public int GameBoost_SetPlatformTimeZoneMs(int timeZoneMs) { return Native.GameBoost_SetPlatformTimeZoneMs(timeZoneMs); }
        /// <summary>
        /// All twelve arguments go to the native function in the same order, including the override
        /// language, country and time zone with their lengths.
        /// </summary>
        public int GameBoost_Unity_BeginSession(string directory, int directoryLength, string wtAppID, int wtAppIDLength, string SKU, int SKULength, int initFlags,
                                                string overrideLanguage, int overrideLanguageLength, string overrideCountry, int overrideCountryLength, int overrideTimeZoneMs)
        { return Native.GameBoost_Unity_BeginSession(directory, directoryLength, wtAppID, wtAppIDLength, SKU, SKULength, initFlags, overrideLanguage, overrideLanguageLength, overrideCountry, overrideCountryLength, overrideTimeZoneMs); }
        public int GameBoost_Unity_EndSession() { return Native.GameBoost_Unity_EndSession(); }
        public int GameBoost_NetworkRefresh() { return Native.GameBoost_NetworkRefresh(); }
        /// <summary>
        /// The pointer is returned untouched; this class neither reads the memory it points to nor
        /// releases it.
        /// </summary>
        public IntPtr GameBoost_Unity_GetMessage() { return Native.GameBoost_Unity_GetMessage(); }
        public int GameBoost_Devel_SetFlags(int flags) { return Native.GameBoost_Devel_SetFlags(flags); }
        public int GameBoost_Devel_SetLogLevel(int logLevel) { return Native.GameBoost_Devel_SetLogLevel(logLevel); }
        public int GameBoost_Devel_LoadConfigString(string config, int length) { return Native.GameBoost_Devel_LoadConfigString(config, length); }
        public int GameBoost_Devel_LoadConfigFile(string filename, int length) { return Native.GameBoost_Devel_LoadConfigFile(filename, length); }
        public int GameBoost_SetOverrideCountry(string country, int length) { return Native.GameBoost_SetOverrideCountry(country, length); }
        public int GameBoost_SetOverrideLanguage(string language, int length) { return Native.GameBoost_SetOverrideLanguage(language, length); }
        public int GameBoost_SetOverrideTimeZoneMs(int timeZoneMs) { return Native.GameBoost_SetOverrideTimeZoneMs(timeZoneMs); }
        public IntPtr GameBoost_InGameMessaging_GetMessageForEvent(string _event, int length) { return Native.GameBoost_InGameMessaging_GetMessageForEvent(_event, length); }
        /// <summary>
        /// Returns the native pointer as is. FreeClickResult accepts an IntPtr and passes it
        /// straight to the native side.
        /// </summary>
        public IntPtr GameBoost_InGameMessaging_NotifyImageClicked(int imageIndex, int x, int y) { return Native.GameBoost_InGameMessaging_NotifyImageClicked(imageIndex, x, y); }
        public void GameBoost_InGameMessaging_FreeClickResult(IntPtr clickResult) { Native.GameBoost_InGameMessaging_FreeClickResult(clickResult); }
        public int GameBoost_InGameMessaging_NotifyMessageClosed() { return Native.GameBoost_InGameMessaging_NotifyMessageClosed(); }
        /// <summary>
        /// Namespace, principal and password are each passed as a string with its length;
        /// principalType is a plain int handed through unchanged.
        /// </summary>
        public int GameBoost_PRS_Auth(string prsNamespace, int prsNamespaceLength, int principalType, string principal, int principalLength, string password, int passwordLength)
        { return Native.GameBoost_PRS_Auth(prsNamespace, prsNamespaceLength, principalType, principal, principalLength, password, passwordLength); }
        public int GameBoost_PRS_Update_Profile(string prsNamespace, int prsNamespaceLength, string token, int tokenLength, int principalType,
                                                string principal, int principalLength, string password, int passwordLength)
        { return Native.GameBoost_PRS_Update_Profile(prsNamespace, prsNamespaceLength, token, tokenLength, principalType, principal, principalLength, password, passwordLength); }
        /// <summary>
        /// The native function writes playerId through the out parameter, and the int result comes
        /// back separately, so callers read both.
        /// </summary>
        public int GameBoost_PRS_GetPlayerId(string token, int tokenLength, out long playerId) { return Native.GameBoost_PRS_GetPlayerId(token, tokenLength, out playerId); }
        /// <summary>
        /// The Async calls return only an int here; no result data comes back through these
        /// wrappers.
        /// </summary>
        public int GameBoost_Vault_AsyncGetInventory(string token, int tokenLength) { return Native.GameBoost_Vault_AsyncGetInventory(token, tokenLength); }
        public int GameBoost_Vault_AsyncRedeemIAPReceipt(string token, int tokenLength, string provider, int providerLength, string receipt, int receiptLength, string signature, int signatureLength)
        { return Native.GameBoost_Vault_AsyncRedeemIAPReceipt(token, tokenLength, provider, providerLength, receipt, receiptLength, signature, signatureLength); }
        /// <summary>
        /// An int currentVersion is passed with each of the vault writes and the decrement,
        /// alongside the key and its length.
        /// </summary>
        public int GameBoost_Unity_SetVaultStringValue(string key, int keyLength, string value, int valueLength, int currentVersion)
        { return Native.GameBoost_Unity_SetVaultStringValue(key, keyLength, value, valueLength, currentVersion); }
        public int GameBoost_Unity_SetVaultNumberValue(string key, int keyLength, long value, int currentVersion) { return Native.GameBoost_Unity_SetVaultNumberValue(key, keyLength, value, currentVersion); }
        /// <summary>
        /// byAmount is a 64-bit long, the same type as the number values that SetVaultNumberValue
        /// passes.
        /// </summary>
        public int GameBoost_Unity_DecrementVaultValue(string key, int keyLength, long byAmount, int currentVersion) { return Native.GameBoost_Unity_DecrementVaultValue(key, keyLength, byAmount, currentVersion); }
        public int GameBoost_Vault_AsyncGetBlobKeys(string token, int tokenLength) { return Native.GameBoost_Vault_AsyncGetBlobKeys(token, tokenLength); }
        public int GameBoost_Vault_AsyncGetBlob(string token, int tokenLength, string key, int keyLength) { return Native.GameBoost_Vault_AsyncGetBlob(token, tokenLength, key, keyLength); }
        public int GameBoost_Vault_AsyncSetBlob(string token, int tokenLength, string key, int keyLength, string value, int valueLength, int currentVersion)
        { return Native.GameBoost_Vault_AsyncSetBlob(token, tokenLength, key, keyLength, value, valueLength, currentVersion); }
        /// <summary>
        /// The notification calls take the types as one string with its length.
        /// </summary>
        public int GameBoost_Unity_RegisterForNotifications(string types, int length) { return Native.GameBoost_Unity_RegisterForNotifications(types, length); }
        public int GameBoost_Unity_UnregisterFromNotifications(string types, int length) { return Native.GameBoost_Unity_UnregisterFromNotifications(types, length); }
        public int GameBoost_Unity_SetNotificationTypes(string types, int length) { return Native.GameBoost_Unity_SetNotificationTypes(types, length); }

        /// <summary>
        /// These declarations are private and nested, so they can be reached only through the
        /// wrappers above. That keeps the outer static constructor, and so the resolver, ahead of
        /// every binding.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// Every import names LibraryName, which is the value ResolveLibrary receives as
            /// libraryName.
            /// </summary>
            [DllImport(LibraryName)] public static extern int GameBoost_NOP();
            [DllImport(LibraryName)] public static extern int GameBoost_Unity_Init(int platform);
            /// <summary>
            /// With no CharSet given, string arguments use the runtime's default string
            /// marshalling; long arguments pass as 64-bit integers.
            /// </summary>
            [DllImport(LibraryName)] public static extern int GameBoost_Unity_SetPlatformData(string osVersion, int osVersionLength, string deviceId, int deviceIdLength, long deviceData,
                                                                                              int screenWidth, int screenHeight, string fileVersion, int fileVersionLength);
            [DllImport(LibraryName)] public static extern int GameBoost_SetPlatformLanguage(string language, int length);
            [DllImport(LibraryName)] public static extern int GameBoost_SetPlatformCountry(string country, int length);
            [DllImport(LibraryName)] public static extern int GameBoost_SetPlatformTimeZoneMs(int timeZoneMs);
            [DllImport(LibraryName)] public static extern int GameBoost_Unity_BeginSession(string directory, int directoryLength, string wtAppID, int wtAppIDLength, string SKU, int SKULength, int initFlags,
                                                                                           string overrideLanguage, int overrideLanguageLength, string overrideCountry, int overrideCountryLength, int overrideTimeZoneMs);
            [DllImport(LibraryName)] public static extern int GameBoost_Unity_EndSession();
            [DllImport(LibraryName)] public static extern int GameBoost_NetworkRefresh();
            /// <summary>
            /// Functions that return IntPtr hand back raw pointers with no marshalling, unlike the
            /// int results.
            /// </summary>
            [DllImport(LibraryName)] public static extern IntPtr GameBoost_Unity_GetMessage();
            [DllImport(LibraryName)] public static extern int GameBoost_Devel_SetFlags(int flags);
            [DllImport(LibraryName)] public static extern int GameBoost_Devel_SetLogLevel(int logLevel);
            [DllImport(LibraryName)] public static extern int GameBoost_Devel_LoadConfigString(string config, int length);
            [DllImport(LibraryName)] public static extern int GameBoost_Devel_LoadConfigFile(string filename, int length);
            [DllImport(LibraryName)] public static extern int GameBoost_SetOverrideCountry(string country, int length);
            [DllImport(LibraryName)] public static extern int GameBoost_SetOverrideLanguage(string language, int length);
            [DllImport(LibraryName)] public static extern int GameBoost_SetOverrideTimeZoneMs(int timeZoneMs);
            [DllImport(LibraryName)] public static extern IntPtr GameBoost_InGameMessaging_GetMessageForEvent(string _event, int length);
            [DllImport(LibraryName)] public static extern IntPtr GameBoost_InGameMessaging_NotifyImageClicked(int imageIndex, int x, int y);
            /// <summary>
            /// Declared void, so the wrapper above returns nothing either.
            /// </summary>
            [DllImport(LibraryName)] public static extern void GameBoost_InGameMessaging_FreeClickResult(IntPtr clickResult);
            [DllImport(LibraryName)] public static extern int GameBoost_InGameMessaging_NotifyMessageClosed();
            [DllImport(LibraryName)] public static extern int GameBoost_PRS_Auth(string prsNamespace, int prsNamespaceLength, int principalType, string principal, int principalLength, string password, int passwordLength);
            [DllImport(LibraryName)] public static extern int GameBoost_PRS_Update_Profile(string prsNamespace, int prsNamespaceLength, string token, int tokenLength, int principalType,
                                                                                           string principal, int principalLength, string password, int passwordLength);
            /// <summary>
            /// The out long is marshalled as a pointer to a 64-bit value that the native side
            /// fills.
            /// </summary>
            [DllImport(LibraryName)] public static extern int GameBoost_PRS_GetPlayerId(string token, int tokenLength, out long playerId);
            [DllImport(LibraryName)] public static extern int GameBoost_Vault_AsyncGetInventory(string token, int tokenLength);
            /// <summary>
            /// Receipt and signature each carry their own length, like every other string argument
            /// here.
            /// </summary>
            [DllImport(LibraryName)] public static extern int GameBoost_Vault_AsyncRedeemIAPReceipt(string token, int tokenLength, string provider, int providerLength, string receipt, int receiptLength, string signature, int signatureLength);
            [DllImport(LibraryName)] public static extern int GameBoost_Unity_SetVaultStringValue(string key, int keyLength, string value, int valueLength, int currentVersion);
            [DllImport(LibraryName)] public static extern int GameBoost_Unity_SetVaultNumberValue(string key, int keyLength, long value, int currentVersion);
            [DllImport(LibraryName)] public static extern int GameBoost_Unity_DecrementVaultValue(string key, int keyLength, long byAmount, int currentVersion);
            [DllImport(LibraryName)] public static extern int GameBoost_Vault_AsyncGetBlobKeys(string token, int tokenLength);
            [DllImport(LibraryName)] public static extern int GameBoost_Vault_AsyncGetBlob(string token, int tokenLength, string key, int keyLength);
            [DllImport(LibraryName)] public static extern int GameBoost_Vault_AsyncSetBlob(string token, int tokenLength, string key, int keyLength, string value, int valueLength, int currentVersion);
            [DllImport(LibraryName)] public static extern int GameBoost_Unity_RegisterForNotifications(string types, int length);
            [DllImport(LibraryName)] public static extern int GameBoost_Unity_UnregisterFromNotifications(string types, int length);
            [DllImport(LibraryName)] public static extern int GameBoost_Unity_SetNotificationTypes(string types, int length);
        }
    }
}
