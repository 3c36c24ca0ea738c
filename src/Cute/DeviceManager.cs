/*
 * Collects facts about the running device and app for the server and the logs: platform, model,
 * OS, graphics device, network reachability, local IPv4 address and privilege level. Start caches
 * the version name and network facts, then registers the instance in Toolbox.DeviceManager, so
 * code that reaches the instance through Toolbox finds those fields already filled. Most getters
 * read Unity's Application or SystemInfo afresh on every call. Only the version name, network
 * state and IP address are cached, and GeDeviceInfo refreshes the last two.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;

namespace Cute
{
    /// <summary>
    /// デバイスマネージャー
    /// Facts about the device and the app for the server and the logs.
    /// </summary>
    public class DeviceManager : MonoBehaviour, IManager
    {
        /// <summary>Client types the server knows: 0 browser (and PC), 1 iOS, 2 Android.</summary>
        public const int DEVICE_TYPE_BROWSER = 0;
        public const int DEVICE_TYPE_IOS = 1;
        public const int DEVICE_TYPE_ANDROID = 2;

        private string _versionName;
        private string _networkState;
        private string _ipAddress;

        void Start()
        {
            // The version and device facts are read before Toolbox points at this instance, so
            // callers using Toolbox never see them unset.
            SetVersionName();
            GeDeviceInfo();
            Toolbox.DeviceManager = this;
        }

        void OnDestroy()
        {
        }

        /// <summary>Takes the version name of the installed app.</summary>
        public void SetVersionName()
        {
            _versionName = Application.version;
        }

        public string GetAppVersionName()
        {
            // Falls back to Application.version when called before Start has set the field.
            return _versionName ?? Application.version;
        }

        public string GetUnityVersion()
        {
            return Application.unityVersion;
        }

        public int GetDeviceType()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    return DEVICE_TYPE_IOS;
                case RuntimePlatform.Android:
                    return DEVICE_TYPE_ANDROID;
                // Every platform other than iPhone and Android, including the editor and desktop
                // players, gets 0.
                default:
                    return DEVICE_TYPE_BROWSER;
            }
        }

        public string GetModelName()
        {
            return SystemInfo.deviceModel;
        }

        public string GetDeviceName()
        {
            return SystemInfo.deviceName;
        }

        public string GetOsVersion()
        {
            return SystemInfo.operatingSystem;
        }

        public string GetDeviceUniqueIdentifier()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public string GetGraphicsDeviceName(bool withVersion = true)
        {
            // With the version, the result is the device name, a space, then the version string;
            // without it, just the name.
            return withVersion ? SystemInfo.graphicsDeviceName + " " + SystemInfo.graphicsDeviceVersion : SystemInfo.graphicsDeviceName;
        }

        /// <summary>A PC has no mobile carrier, so this is empty.</summary>
        public string GetCarrier()
        {
            return "";
        }

        /// <summary>The carrier's operator code; empty without a mobile carrier.</summary>
        public string GetIsp()
        {
            return GetCarrier();
        }

        /// <summary>Reads the network state and the IP address again.</summary>
        public void GeDeviceInfo()
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    // Only the reachability class is known here. Any carrier data connection is
                    // reported as "4g", and the local area network case covers wired connections
                    // as well as Wi-Fi.
                    _networkState = "wifi";
                    break;
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    _networkState = "4g";
                    break;
                default:
                    _networkState = "none";
                    break;
            }

            // Reset to empty rather than null, so after one call GetIpAddress never triggers
            // another read, even when no address was found or the enumeration threw.
            _ipAddress = "";
            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        continue;
                    }
                    // Only IPv4 addresses count. The first interface that is up, is not loopback
                    // and has one wins, in the order the system lists interfaces.
                    var address = ni.GetIPProperties().UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                    if (address != null)
                    {
                        _ipAddress = address.Address.ToString();
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure leaves _ipAddress empty and _networkState already set; the error is
                // logged, not rethrown.
                Debug.LogWarning("DeviceManager: " + e.Message);
            }
        }

        /// <summary>"wifi", "4g" or "none", as last read by GeDeviceInfo.</summary>
        public string GetNetworkState()
        {
            // Null only before the first GeDeviceInfo call, since every branch of its switch
            // assigns the field.
            if (_networkState == null)
            {
                GeDeviceInfo();
            }
            return _networkState;
        }

        public string GetIpAddress()
        {
            if (_ipAddress == null)
            {
                GeDeviceInfo();
            }
            return _ipAddress;
        }

        /// <summary>True when the app runs with administrator (root) rights.</summary>
        public bool isRootUser()
        {
            return Environment.IsPrivilegedProcess;
        }

        public string GetRootMsg()
        {
            // Encodes the privilege flag as the text "1" or "0".
            return isRootUser() ? "1" : "0";
        }

        /// <summary>The app's signature name, sent with campaign data.</summary>
        public string getSignature()
        {
            return CustomPreference.GetSignature();
        }
    }
}
