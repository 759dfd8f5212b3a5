/*
 * Derives a machine identifier from WMI: the system product UUID when it is usable, otherwise a
 * combination of processor properties, either way reduced to an MD5 hex string by Common. Each
 * property lookup runs its own WMI query and takes the first matching value.
 */
using System.Linq;
using System.Management;

namespace CopyProtectSoftware
{
    public class HardwareHelper
    {
        
        public string GetHardwareId()
        {
            var uuid = GetUuid();
            // A UUID of all F's is treated as unset, so the code falls back to processor data.
            if (IsValidUuid(uuid))
            {
                return Common.ComputeHashAsString(uuid);
            }
            var cpuInfo = GetCpuInfo();
            return Common.ComputeHashAsString(cpuInfo);            
        }

        private static string GetCpuInfo()
        {            
            var cpuName = GetManagementObjectInfo("Win32_Processor", "Name");
            var cpuManufacturer = GetManagementObjectInfo("Win32_Processor", "Manufacturer");
            var cpuId = GetManagementObjectInfo("Win32_Processor", "ProcessorId");
            var cpuFamily = GetManagementObjectInfo("Win32_Processor", "Family");
            var cpuInfo = $"{cpuName}{cpuManufacturer}{cpuId}{cpuFamily}";
            // Spaces are stripped, so differences in spacing within the reported values do not
            // change the identifier.
            cpuInfo = cpuInfo.Replace(" ", "");
            return cpuInfo;
        }

        private static string GetUuid()
        {
            return GetManagementObjectInfo("Win32_ComputerSystemProduct", "UUID");
        }

        private static bool IsValidUuid(string uuid)
        {            
            return uuid != "FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF";
        }

        private static string GetManagementObjectInfo(string className, string propertyName)
        {
            var query = $"select * from {className}";
            var searcher = new ManagementObjectSearcher(query);

            var value = string.Empty;
            var stopSearch = false;
            // Returns the named property of the first WMI object that has it; if no object has it,
            // the result is an empty string.
            foreach (var managementObject in searcher.Get())
            {
                var properties = managementObject.Properties.Cast<PropertyData>();
                foreach (var propertyData in properties.Where(pc => pc.Name == propertyName))
                {
                    value = propertyData.Value.ToString();
                    stopSearch = true;
                    break;
                }
                if (stopSearch)
                {
                    break;
                }
            }

            return value;
        }
    }
}
