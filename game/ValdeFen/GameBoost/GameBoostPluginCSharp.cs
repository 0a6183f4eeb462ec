using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Globalization;

namespace ValdeFen.GameBoost
{
    public class GameBoostPluginCSharp
    {
        // Setting this public variable allows you to associate the C# plugin to the right place to log information to.
        public static Logger logger = new LoggerCSharp();

        #region enums and constants

        [Flags]
        public enum EGameBoostInitFlags
        {
            KGameBoostInitFlagEnablePushNotifications = (1 << 0),
        }
        
        [Flags]
        public enum EGameBoostDevelFlags
        {
            KGameBoostDevelFlagUseDevelopmentChannelServer = (1 << 0),
            KGameBoostDevelFlagUseDevelopmentNotificationServer = (1 << 1),
            KGameBoostDevelFlagUseDevelopmentVaultServer = (1 << 2),
            KGameBoostDevelFlagUseDevelopmentPRSServer = (1 << 3),
            KGameBoostDevelFlagIgnoreChannelServerSignatureCheck = (1 << 4),
            KGameBoostDevelFlagAlwaysShowInGameMessages = (1 << 5),
            KGameBoostDevelFlagSimulateByteRangeFailures = (1 << 6),
            KGameBoostDevelFlagIgnoreFileHash = (1 << 7),
        };

        public enum EGameBoostNativeLogLevel
        {
            KGameBoostNativeLogLevelDisabled = 0,
            KGameBoostNativeLogLevelFatal,
            KGameBoostNativeLogLevelCritical,
            KGameBoostNativeLogLevelError,
            KGameBoostNativeLogLevelWarning,
            KGameBoostNativeLogLevelNotice,
            KGameBoostNativeLogLevelInformation,
            KGameBoostNativeLogLevelDebug,
            KGameBoostNativeLogLevelTrace
        }

        public enum ResultCode
        {
            Success = 0,
            // Core GameBoost error codes
            UnknownError        = 1,        // Unknown error

            // PRS error codes
            UnknownServerError      = 2,    // PRS unknown server error
            InvalidAuth             = 3,    // PRS invalid authentication
            UsernameAlreadyRegistered = 4,  // PRS username already registered
            InvalidServerResponse   = 5,    // PRS invalid PRS server response
            InvalidRequest          = 6,    // Invalid request for current platform capabilities

            OutOfRange          = 7,        // Parameter out of range
            NullArgument        = 8,        // Unexpected null argument
            InvalidArgument     = 9,        // Unexpected invalid argument
            BadString           = 10,       // Non-unicode character encountered
            NotBegun            = 11,       // GameBoost has not been begun
            AlreadyBegun        = 12,       // GameBoost has already been begun
            NotAllowed          = 13,       // Not allowed, probably because of an unsupported flag
            TooMuchData         = 14,       // Insufficient space left to save data
            FileAccessError     = 15,       // A general saving error occurred

            ServerChanged       = 73730,    // The GameBoost server changed between updates. Try refreshing the network in a few minutes.
            DataAbsent          = 65537,    // Error: no data available
            EmptyCache          = 69633,    // Unexpected empty or missing cache file
            NoCacheFile         = 69634,    // File does not exist
            CacheFileError      = 69635,    // Error occurred while reading cache file
            CorruptCache        = 69636,    // Corrupt cache file
            OldCache            = 69637,    // Old style cache file from previous version
            ServerCorrupt       = 73729,    // Malformed JSON data received from server

            NoSuchVaultRecord   = 131073,   // Vault record does not exist
            VaultNotInitialized = 131074,   // Vault items not initialized

            NoMessage           = 163841,   // There is no message being displayed to get a click from
            BadClick            = 163842,   // There is no clickable area where the mouse being clicked

            UnknownNetworkError         = 196609,   // Undeterminable network error
            UnknownDNSError             = 196610,   // Undeterminable DNS error
            HTTPError                   = 196611,   // HTTP error
            InvalidAddress              = 196612,   // Invalid address
            InvalidSocket               = 196613,   // Invalid Socket
            ConnectionAborted           = 196614,   // Connection aborted
            ConnectionReset             = 196615,   // Connection reset
            ConnectionRefused           = 196616,   // Connection refused
            HostNotFound                = 196617,   // Host not found
            NoAddressFound              = 196618,   // No address found
            NetworkInterfaceNotFound    = 196619,   // Network interface not found
            MalformedHTTPMessage        = 196620,   // Malformed HTTP message
            MalformedMultipartMessage   = 196621,   // Malformed HTTP multipart message
            WebsocketError              = 196622,   // Malformed websocket message
        };

        // This enum mirrors the enum in the client library's PrsClient.h.
        public enum PRSPrincipalType
        {
            PRS_FACEBOOK_AUTH        = 1,
            PRS_EMAIL_AUTH           = 2,
            PRS_USERNAME_AUTH        = 3,
            PRS_ANONYMOUS_AUTH       = 4,
        }

        #endregion
       
        #region struct definitions

        // This struct defines what an in-game message that the library wants to show looks like.
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct InGameMessagingMessage
        {
            public IntPtr   images;
            public int      imageCount;
        }

        // This struct defines what an image in an in-game message looks like.
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct InGameMessagingMessageImage
        {
            public int    width;
            public int    height;
            public int    backdropColorARGB;
            [MarshalAs(UnmanagedType.LPStr)]
            public string filename;
            public int    filenameLength;
        };

        // This struct defines what happens when an in-game message image gets clicked.
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct InGameMessagingClickResult
        {
            // The result code for the message click.
            public int resultCode;

            // What action the game should take in response to to the click.
            [MarshalAs(UnmanagedType.LPStr)]
            public string action;
            public int    actionLength;

            // Data about the action (e.g., data could be a URL to visit in the default browser if action is "show_browser"
            [MarshalAs(UnmanagedType.LPStr)]
            public string data;
            public int    dataLength;
        }

        #endregion

        public class GameBoostException : Exception
        {
            public GameBoostException(ResultCode resultCode)
                : base(resultCode.ToString())
            {
                ResultCode = resultCode;
            }

            public ResultCode ResultCode { get; private set; }
        }

        #region Generic plugin functions

        // This is *very* important, as we don't want the native library to (unnecessarily) fail on any platform that doesn't have native support. So here we test the native function
        // to see if it fails to load into memory, and if so record that the platform is not supported and avoid what would have done calling the GameBoost native functions.
        private static bool initializedPlatformSupported = false;
        private static bool platformSupported            = false;
        public static bool PlatformSupported
        {
            get
            {
                // Attempt to execute a trivial GameBoost native function
                if (!initializedPlatformSupported)
                {
                    try
                    {
                        NativeMethodsHelper.Instance.GameBoost_NOP();
                        platformSupported = true;
                    }
                    catch (Exception e)
                    {
                        logger.LogError("Platform not supported or GameBoost Dll not found. Disabling C# support for GameBoost: " + e.ToString());
                    }
                    // Set whether or not the probe threw, so a failing load is logged only once.
                    initializedPlatformSupported = true;
                }

                return platformSupported;
            }
        }

        private GameBoostCallbackHandler _callbackHandler = new GameBoostCallbackHandler();

        public GameBoostCallbackHandler CallbackHandler
        {
            get
            {
                return _callbackHandler;
            }
        }

        public void BeginSession(string directory, string wtAppID, string SKU, int InitFlags)
        {
            // A time zone override of -1 and empty language and country strings are passed when
            // the caller gives none.
            BeginSession(directory, wtAppID, SKU, InitFlags, string.Empty, string.Empty, -1);
        }

        public void BeginSession(string directory, string wtAppID, string SKU, int InitFlags, string overrideLanguage)
        {
            BeginSession(directory, wtAppID, SKU, InitFlags, overrideLanguage, string.Empty, -1);
        }

        public void BeginSession(string directory, string wtAppID, string SKU, int InitFlags, string overrideLanguage, string overrideCountry)
        {
            BeginSession(directory, wtAppID, SKU, InitFlags, overrideLanguage, overrideCountry, -1);
        }

        // This function initializes GameBoost.
        public virtual void BeginSession(string directory, string wtAppID, string SKU, int InitFlags,
                         string overrideLanguage, string overrideCountry, int overrideTimeZoneMs)
        {
            // Every public entry point returns early (or returns a default) when the library is
            // absent, so callers on unsupported platforms get no exceptions.
            if (!PlatformSupported) return;

            // Set which platform the game is running on. This is important for determining informational analytics in the back end.
            int platformID = 0; // Standalone PC has platform ID 0 on the server.
            // The platform ID must be set before the platform data and the session begin below.
            NativeMethodsHelper.Instance.GameBoost_Unity_Init(platformID);

            // Set some platform specific data that the installer allows us to support.
            string platformOSVersion = System.Environment.OSVersion.Version.ToString();
            long   platformHWAddress     = 0;
            string platformSoftwareSKU   = string.Empty;

            // Fixed values are used here, not the real screen size.
            int screenWidth  = 1024;
            int screenHeight = 768;

            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
            string platformFileVersion = versionInfo.FileVersion;
            NativeMethodsHelper.Instance.GameBoost_Unity_SetPlatformData(platformOSVersion, platformOSVersion.Length,
                                                platformSoftwareSKU, platformSoftwareSKU.Length, platformHWAddress,
                                                screenWidth, screenHeight, platformFileVersion, platformFileVersion.Length);

            // These platform language and country have to do with the user's local language (i.e., language of the OS)
            // and country. Setting these overrides the platform's values, which are also obtained from the OS.
            string playerCountryName = (RegionInfo.CurrentRegion != null) ? RegionInfo.CurrentRegion.Name : string.Empty;
            // RegionInfo.CurrentRegion can yield an empty name, so "US" is substituted to keep the
            // language tag well formed, for example "en" + "-" + "US" gives "en-US".
            if (playerCountryName == string.Empty) playerCountryName = "US";

            string playerLanguageName = CultureInfo.CurrentCulture.TwoLetterISOLanguageName + "-" + playerCountryName;

            // The offset is in milliseconds; for example UTC+02:00 gives 7200000 and UTC-05:30
            // gives -19800000.
            int timeZoneOffsetMs = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalMilliseconds;

            NativeMethodsHelper.Instance.GameBoost_SetPlatformLanguage(playerLanguageName, playerLanguageName.Length);
            NativeMethodsHelper.Instance.GameBoost_SetPlatformCountry(playerCountryName, playerCountryName.Length);
            NativeMethodsHelper.Instance.GameBoost_SetPlatformTimeZoneMs(timeZoneOffsetMs);

            // Now begin the session
            int resultCode = NativeMethodsHelper.Instance.GameBoost_Unity_BeginSession(directory, directory.Length, wtAppID, wtAppID.Length, SKU, SKU.Length,
                                                            InitFlags, overrideLanguage, overrideLanguage.Length, overrideCountry, overrideCountry.Length, overrideTimeZoneMs);
            // A path problem is logged before the result is raised, so the directory appears in
            // the log even if the caller swallows the exception.
            if (resultCode == (int)ResultCode.FileAccessError)
            {
                // Couldn't write to path provided
                logger.LogError("Could not write to path " + directory);
                logger.LogError("Please check the directory you are providing to GameBoostPlugin.Instance.BeginSession.");
            }

            // Update will call any pending callbacks that have been generated in response to events that occurred on the server relating to
            // PRS, Vault, and push notifications. It is good to call Update on the main thread, so you can safely use data returned
            // from the server in the Unity UI for example. EndSession
            // will also call Update before shutting down, as it modifies state that may be used in a callback.
            CallbackHandler.Update();

            HandleResultCode(resultCode);
        }

        public void NetworkRefresh()
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_NetworkRefresh());
        }

        public void EndSession()
        {
            if (!PlatformSupported) return;

            // Pending callbacks are delivered while the native state is still valid; the session is
            // then ended, and the Update below delivers callbacks that ending the session produced.
            CallbackHandler.Update();
            int resultCode = NativeMethodsHelper.Instance.GameBoost_Unity_EndSession();

            // Call update so all pending callbacks are delivered.
            CallbackHandler.Update();

            // The result is checked only after callbacks are delivered, so a failure does not drop
            // them.
            HandleResultCode(resultCode);
        }

        public void Devel_SetFlags(int develFlags)
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_Devel_SetFlags(develFlags));
        }

        public void Devel_SetLogLevel(int logLevel)
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_Devel_SetLogLevel(logLevel));
        }

        public void Devel_LoadConfigString(string config)
        {
            if (!PlatformSupported) return;
            // A null string is passed with length 0 rather than dereferenced.
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_Devel_LoadConfigString(config, ((config != null) ? config.Length : 0)));
        }

        public void Devel_LoadConfigFile(string filename)
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_Devel_LoadConfigFile(filename, ((filename != null) ? filename.Length : 0)));
        }

        #endregion

        #region Overrides

        // Overrides based on a country name query platform's static values for the current language, and for the current country (e.g., based on the users' OS language).
        // If an override is set to null or string.empty after having been set to something else, the values returned to the higher level pull from the platform again.
        // This means you can test language and country specific messaging much more easily.
        // Example: after calling GameBoost_SetOverrideCountry("US") all in-game messages downloaded seem to have been sent to a U.S. player.
        //          after calling GameBoost_SetOverrideCountry("JP") all in-game messages downloaded seem to have been sent to a Japanese player.
        //          after calling GameBoost_SetOverrideCountry(null) all in-game messages downloaded are unfiltered by the playing having a certain country attribute (e.g., they seem to have been sent to a player who's 0S is in the U.S. or Japan...)
        public void SetOverrideCountry(string overrideCountry)
        {
            if (!PlatformSupported) return;
            // Passing null clears the override, per the rule above, with length 0.
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_SetOverrideCountry(overrideCountry, ((overrideCountry != null) ? overrideCountry.Length : 0)));
        }

        // Overrides based on a country name query platform's static values for the current language, and for the current country (e.g., based on the users' OS language).
        // If an override is set to null or string.empty after having been set to something else, the values returned to the higher level pull from the platform again.
        // This means you can test language and country specific messaging much more easily.
        // Example: after calling GameBoost_SetOverrideLanguage("en-US") all in-game messages downloaded seem to have been sent to a U.S. player.
        //          after calling GameBoost_SetOverrideLanguage("ja-JP") all in-game messages downloaded seem to have been sent to a Japanese player.
        //          after calling GameBoost_SetOverrideLanguage(null) all in-game messages downloaded are unfiltered by the playing having a certain language attribute (e.g., they seem to have been sent to a player who speaking japanese or English)
        public void SetOverrideLanguage(string overrideLanguage)
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_SetOverrideLanguage(overrideLanguage, ((overrideLanguage != null) ? overrideLanguage.Length : 0)));
        }

        // Overrides based on a time zone query platform's static values for the current language, and for the current time zone (e.g., based on the users' local time).
        // If an override is set to MIN_INT after having been set to something else, the values returned to the higher level pull from the platform again.
        // This means you can test time specific messaging much more easily.
        public void SetOverrideTimeZoneMs(int overrideTimeZoneMs)
        {
            if (!PlatformSupported) return;
            // Passing int.MinValue clears the override.
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_SetOverrideTimeZoneMs(overrideTimeZoneMs));
        }

        #endregion

        #region In-Game Messaging functions

        /// <summary>
        /// Returns null when the library is absent or no message matches the event, so callers must
        /// check for null as well as for an empty array.
        /// </summary>
        public InGameMessagingMessageImage[] InGameMessaging_GetMessageForEvent(string _event)
        {
            if (!PlatformSupported) return null;

            IntPtr nativePtr = NativeMethodsHelper.Instance.GameBoost_InGameMessaging_GetMessageForEvent(_event, ((_event != null) ? _event.Length : 0));

            if (nativePtr == IntPtr.Zero)
                return null;

            // The struct is read only; this method never frees the native message.
            InGameMessagingMessage nativeMessage = (InGameMessagingMessage)Marshal.PtrToStructure(nativePtr, typeof(InGameMessagingMessage));
            // An imageCount of 0 yields an empty array, not null.
            InGameMessagingMessageImage[] messageImages = new InGameMessagingMessageImage[nativeMessage.imageCount];
            for (int imageIndex = 0; imageIndex < nativeMessage.imageCount; ++imageIndex)
            {
                // Images lie contiguously in native memory, one Pack=1 struct after another; with
                // 64-bit addresses, index 2 sits at images + 2 * SizeOf(image). ToInt64 keeps the
                // sum from overflowing on 64-bit pointers.
                IntPtr imagePtr = new IntPtr(nativeMessage.images.ToInt64() + Marshal.SizeOf(typeof(InGameMessagingMessageImage)) * imageIndex);
                messageImages[imageIndex] = (InGameMessagingMessageImage)Marshal.PtrToStructure(imagePtr, typeof(InGameMessagingMessageImage));
            }
            return messageImages;
        }

        public InGameMessagingClickResult InGameMessaging_NotifyImageClicked(int imageIndex, int imageX, int imageY)
        {
            // The default result reports InvalidRequest with empty strings; it is returned without
            // throwing when the library is absent or no result comes back.
            InGameMessagingClickResult missingResult;
            missingResult.resultCode = (int)ResultCode.InvalidRequest;
            missingResult.action = "";
            missingResult.actionLength = 0;
            missingResult.data = "";
            missingResult.dataLength = 0;
            if (!PlatformSupported) return missingResult;


            IntPtr nativePtr = NativeMethodsHelper.Instance.GameBoost_InGameMessaging_NotifyImageClicked(imageIndex, imageX, imageY);

            if (nativePtr == IntPtr.Zero)
                return missingResult;

            // The marshaller copies the strings into managed memory here, before the native result
            // is freed on the next call.
            InGameMessagingClickResult nativeClickResult = (InGameMessagingClickResult)Marshal.PtrToStructure(nativePtr, typeof(InGameMessagingClickResult));

            // Freed before HandleResultCode so the native buffer is released even when the result
            // throws.
            NativeMethodsHelper.Instance.GameBoost_InGameMessaging_FreeClickResult(nativePtr);

            // A BadClick result does not throw, so the caller gets the struct back and can read
            // resultCode.
            HandleResultCode(nativeClickResult.resultCode);

            return nativeClickResult;
        }

        public void InGameMessaging_NotifyMessageClosed()
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_InGameMessaging_NotifyMessageClosed());
        }

        #endregion

        #region PRS functions

        public void AsyncPRSAuthWithUsername(string prsNamespace, string username, string password)
        {
            if (!PlatformSupported) return;
            // prsNamespace must not be null; username and password may be null and are sent with
            // length 0.
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_PRS_Auth(prsNamespace, prsNamespace.Length, (int)PRSPrincipalType.PRS_USERNAME_AUTH,
                                                     username, ((username != null) ? username.Length : 0 ),
                                                     password, ((password != null) ? password.Length : 0)));
        }

        public void AsyncPRSAuthWithEmail(string prsNamespace, string email, string password)
        {
            if (!PlatformSupported) return;
            // email must not be null, though password may be.
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_PRS_Auth(prsNamespace, prsNamespace.Length, (int)PRSPrincipalType.PRS_EMAIL_AUTH,
                                                     email, email.Length,
                                                     password, ((password != null) ? password.Length : 0)));
        }

        public void AsyncPRSAuthWithFacebook(string prsNamespace, string facebookId, string facebookAuthToken)
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_PRS_Auth(prsNamespace, prsNamespace.Length, (int)PRSPrincipalType.PRS_FACEBOOK_AUTH,
                                                     facebookId, facebookId.Length,
                                                     facebookAuthToken, facebookAuthToken.Length));
        }

        public void AsyncPRSAuthAnonymously(string prsNamespace)
        {
            if (!PlatformSupported) return;
            // Anonymous sign-in sends empty principal and password.
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_PRS_Auth(prsNamespace, prsNamespace.Length, (int)PRSPrincipalType.PRS_ANONYMOUS_AUTH,
                                                     string.Empty, 0,string.Empty, 0));
        }

        public void AsyncUpdatePRSProfile(string prsNamespace, string prsAuthToken, int principalType, string principal, string password)
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_PRS_Update_Profile(prsNamespace, prsNamespace.Length, prsAuthToken, prsAuthToken.Length,
                                                               principalType, principal, principal.Length,
                                                               password, ((password != null) ? password.Length : 0)));
        }

        /// <summary>
        /// Without the native library this returns 0, as the other calls return their defaults.
        /// </summary>
        public long GetPRSPlayerId(string prsAuthToken)
        {
            if (!PlatformSupported) return 0;
            long playerId;

            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_PRS_GetPlayerId(prsAuthToken, prsAuthToken.Length, out playerId));

            return playerId;
        }

        #endregion

        #region Vault functions

        public void AsyncGetVaultInventory(string prsAuthToken)
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_Vault_AsyncGetInventory(prsAuthToken, prsAuthToken.Length));
        }

        public void AsyncRedeemIAPReceiptWithVault(string prsAuthToken, string provider, string receipt, string signature)
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_Vault_AsyncRedeemIAPReceipt(prsAuthToken, prsAuthToken.Length,
                                                                                         provider, provider.Length, receipt,
                                                                                         receipt.Length, signature, signature.Length));
        }

        public void AsyncSetVaultStringValue(string itemKey, string newValue)
        {
            // -1 is passed as the current item version when the caller supplies none; the same
            // holds for the other vault overloads.
            AsyncSetVaultStringValue(itemKey, newValue, -1);
        }

        public void AsyncSetVaultStringValue(string itemKey, string newValue, int currentItemVersion)
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_Unity_SetVaultStringValue(itemKey, itemKey.Length, newValue, newValue.Length, currentItemVersion));
        }

        public void AsyncSetVaultNumberValue(string itemKey, long newValue)
        {
            AsyncSetVaultNumberValue(itemKey, newValue, -1);
        }

        public void AsyncSetVaultNumberValue(string itemKey, long newValue, int currentItemVersion)
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_Unity_SetVaultNumberValue(itemKey, itemKey.Length, newValue, currentItemVersion));
        }

        public void AsyncDecrementVaultValue(string itemKey, long byAmount)
        {
            AsyncDecrementVaultValue(itemKey, byAmount, -1);
        }

        public void AsyncDecrementVaultValue(string itemKey, long byAmount, int currentItemVersion)
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_Unity_DecrementVaultValue(itemKey, itemKey.Length, byAmount, currentItemVersion));
        }

        public void AsyncGetVaultBlobKeys(string prsAuthToken)
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_Vault_AsyncGetBlobKeys(prsAuthToken, prsAuthToken.Length));
        }

        public void AsyncGetVaultBlob(string prsAuthToken, string itemKey)
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_Vault_AsyncGetBlob(prsAuthToken, prsAuthToken.Length, itemKey, itemKey.Length));
        }

        public void AsyncSetVaultBlob(string prsAuthToken, string itemKey, string itemValue)
        {
            AsyncSetVaultBlob(prsAuthToken, itemKey, itemValue, -1);
        }

        public void AsyncSetVaultBlob(string prsAuthToken, string itemKey, string itemValue, int currentItemVersion)
        {
            if (!PlatformSupported) return;
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_Vault_AsyncSetBlob(prsAuthToken, prsAuthToken.Length, itemKey, itemKey.Length, itemValue, itemValue.Length, currentItemVersion));
        }

        #endregion

        #region Notification functions

        public void AsyncRegisterForNotifications(string[] notificationTypes)
        {
            if (!PlatformSupported) return;

            // notificationTypes must not be null, since ToCommaDelimitedString reads its Length.
            string notificationTypesString = ToCommaDelimitedString(notificationTypes);
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_Unity_RegisterForNotifications(notificationTypesString, notificationTypesString.Length));
        }

        public void AsyncUnregisterFromNotifications(string[] notificationTypes)
        {
            if (!PlatformSupported) return;

            string notificationTypesString = ToCommaDelimitedString(notificationTypes);
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_Unity_UnregisterFromNotifications(notificationTypesString, notificationTypesString.Length));
        }

        public void AsyncSetNotificationTypes(string[] notificationTypes)
        {
            if (!PlatformSupported) return;

            string notificationTypesString = ToCommaDelimitedString(notificationTypes);
            HandleResultCode(NativeMethodsHelper.Instance.GameBoost_Unity_SetNotificationTypes(notificationTypesString, notificationTypesString.Length));
        }

        #endregion

        #region Helper functions

        private static string ToCommaDelimitedString(string[] strings)
        {
            // A trailing comma is always appended; for example {"a","b"} gives "a,b," and an empty
            // array gives ",".
            return string.Join(",", strings, 0, strings.Length) + ",";
        }

        /// <summary>
        /// Maps native codes to standard .NET exceptions where one fits; every other non-zero code,
        /// including ConnectionReset and the PRS codes, becomes a GameBoostException that carries
        /// the code.
        /// </summary>
        public static void HandleResultCode(int resultCodeInt)
        {
            ResultCode resultCode = (ResultCode)resultCodeInt;
            if(resultCode != GameBoostPluginCSharp.ResultCode.Success)
            {
                // handle known error codes explicitly by throwing exceptions that the user can catch, otherwise, throw a GameBoostException
                switch(resultCode)
                {
                    case ResultCode.OutOfRange:
                        throw new ArgumentOutOfRangeException();
                    case ResultCode.NullArgument:
                        throw new ArgumentNullException();
                    case ResultCode.InvalidArgument:
                        throw new ArgumentException("Invalid argument");
                    case ResultCode.BadString:
                        throw new ArgumentException("Bad string");
                    case ResultCode.NotBegun:
                        throw new InvalidOperationException("Not begun");
                    case ResultCode.AlreadyBegun:
                        throw new InvalidOperationException("Already begun");
                    case ResultCode.FileAccessError:
                        throw new IOException("File access error");
                    case ResultCode.CorruptCache:
                        throw new IOException("Corrupt GameBoost cache");
                    case ResultCode.OldCache:
                        throw new IOException("Old GameBoost cache");
                    case ResultCode.NoSuchVaultRecord:
                        throw new ArgumentException("No such vault record");
                    case ResultCode.VaultNotInitialized:
                        throw new ArgumentException("Vault not initialized");
                    case ResultCode.NoMessage:
                        throw new Exception("A click was submitted, but there is no message being displayed");
                    // BadClick is deliberately not raised; the caller sees it only through the
                    // click result code.
                    case ResultCode.BadClick:
                        break;
                    case ResultCode.UnknownNetworkError:
                        throw new IOException("Unknown network error");
                    case ResultCode.UnknownDNSError:
                        throw new IOException("Unknown DNS error");
                    case ResultCode.HTTPError:
                        throw new IOException("Unknown HTTP error");
                    case ResultCode.InvalidAddress:
                        throw new IOException("Invalid address");
                    case ResultCode.InvalidSocket:
                        throw new IOException("Invalid socket");
                    case ResultCode.ConnectionAborted:
                        throw new IOException("Connection aborted");
                    case ResultCode.ConnectionRefused:
                        throw new IOException("Connection refused");
                    case ResultCode.HostNotFound:
                        throw new IOException("Host not found");
                    case ResultCode.NoAddressFound:
                        throw new IOException("No address not found");
                    case ResultCode.NetworkInterfaceNotFound:
                        throw new IOException("Network interface not found");
                    case ResultCode.MalformedHTTPMessage:
                        throw new IOException("Malformed HTTP message");
                    case ResultCode.MalformedMultipartMessage:
                        throw new IOException("Malformed HTTP multipart message");
                    case ResultCode.WebsocketError:
                        throw new IOException("Websocket error");

                    default:
                        throw new GameBoostException(resultCode);
                }
            }
        }

        #endregion
    };
}
