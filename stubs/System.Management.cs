// Stand-in for Windows' WMI (System.Management) under Mono, which does not implement ManagementObjectSearcher.Get():
// answers the two queries HardwareHelper makes from this machine's own /sys and /proc files.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class PropertyData
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ManagementObject
    {
        public List<PropertyData> Properties { get; } = new List<PropertyData>();
    }

    public class ManagementObjectSearcher
    {
        readonly string _query;

        public ManagementObjectSearcher(string query)
        {
            _query = query;
        }

        /// <summary>
        /// Unlike WMI, which runs the query, this Get looks only at the query's ending and builds a
        /// single object from local files; any other query yields one object with no properties.
        /// </summary>
        public List<ManagementObject> Get()
        {
            var managementObject = new ManagementObject();
            if (_query.EndsWith("Win32_ComputerSystemProduct"))
            {
                var file = "/sys/class/dmi/id/product_uuid";
                var uuid = File.Exists(file) ? File.ReadAllText(file).Trim().ToUpperInvariant() : "FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF";
                managementObject.Properties.Add(new PropertyData { Name = "UUID", Value = uuid });
            }
            else if (_query.EndsWith("Win32_Processor"))
            {
                var names = new Dictionary<string, string> { ["model name"] = "Name", ["vendor_id"] = "Manufacturer", ["cpu family"] = "Family", ["Serial"] = "ProcessorId" };
                var firstProcessor = File.ReadLines("/proc/cpuinfo").TakeWhile(line => line.Trim().Length > 0);
                foreach (var field in firstProcessor.Select(line => line.Split(new[] { ':' }, 2).Select(part => part.Trim()).ToArray()).Where(field => field.Length == 2 && names.ContainsKey(field[0])))
                {
                    managementObject.Properties.Add(new PropertyData { Name = names[field[0]], Value = field[1] });
                }
            }
            return new List<ManagementObject> { managementObject };
        }
    }
}
