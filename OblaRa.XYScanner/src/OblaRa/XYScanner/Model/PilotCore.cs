/*
 * Keeps per-profile-key maps of the handles, records, references and scans handed to PilotCoreApi,
 * and updates each map in step with a call to PilotCoreApi.dqo or dqp. RegisterProfile and
 * RemoveProfile manage the handle map with dqo. StoreProfileData and DeleteProfile manage the
 * other three maps with dqp, so each removal pairs with its own store method.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Windows;
using System.Windows.Threading;
using PilotSDK.Model;
using OblaRa.XYScanner.Model;

namespace OblaRa.XYScanner.Model
{
    public class PilotCore
    {
        /// <summary>
        /// All four maps are keyed by profile key, and a repeated key replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<string, PilotCoreApi.ProfileHandle> profileHandles = new Dictionary<string, PilotCoreApi.ProfileHandle>();
        private readonly Dictionary<string, PilotCoreApi.ProfileRecord> profileRecords = new Dictionary<string, PilotCoreApi.ProfileRecord>();
        private readonly Dictionary<string, PilotCoreApi.ReferenceHandle> referenceHandles = new Dictionary<string, PilotCoreApi.ReferenceHandle>();
        private readonly Dictionary<string, PilotCoreApi.ScanHandle> scanHandles = new Dictionary<string, PilotCoreApi.ScanHandle>();

        internal void RegisterProfile(string profileKey, CallBackType callBackType, PilotCoreApi.ProfileHandle handle)
        {
            profileHandles[profileKey] = handle;
            PilotCoreApi.dqo(profileKey, callBackType, handle);
        }

        internal void StoreProfileData(string profileKey, PilotCoreApi.ProfileRecord record, PilotCoreApi.ReferenceHandle reference, PilotCoreApi.ScanHandle scan)
        {
            profileRecords[profileKey] = record;
            referenceHandles[profileKey] = reference;
            scanHandles[profileKey] = scan;
            PilotCoreApi.dqp(profileKey, record, reference, scan);
        }

        internal void RemoveProfile(string profileKey)
        {
            // Returns quietly on a null key, which would otherwise make Dictionary.Remove throw
            // ArgumentNullException.
            if (profileKey == null)
                return;

            // Passes null with BothProfiles to dqo, then drops only the handle entry; the stored
            // record, reference and scan for the key remain until DeleteProfile runs.
            PilotCoreApi.dqo(profileKey, CallBackType.BothProfiles, null);

            profileHandles.Remove(profileKey);
        }

        internal void DeleteProfile(string profileKey)
        {
            if (profileKey == null)
                return;

            PilotCoreApiReturnCode returnCode = PilotCoreApi.dqp(profileKey, null, null, null);
            profileRecords.Remove(profileKey);
            referenceHandles.Remove(profileKey);
            scanHandles.Remove(profileKey);
        }
    }
}
