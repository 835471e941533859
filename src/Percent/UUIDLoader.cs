using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Percent
{
    /// <summary>
    /// The user id sent with receipts: a UUID made from the device's unique id, the same on every start.
    /// </summary>
    public static class UUIDLoader
    {
        public static bool hasUUID()
        {
            return !string.IsNullOrEmpty(SystemInfo.deviceUniqueIdentifier);
        }

        public static string tryGetUUID()
        {
            if (!hasUUID())
            {
                return string.Empty;
            }
            byte[] tmpHash = MD5.HashData(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));
            return new Guid(tmpHash).ToString();
        }
    }
}
