// Stand-in for the test executive's DUT information service (the executive is not here): the serial
// and model number of the device under test.
using System.ComponentModel;
using Agilent.CalTest.ModuleCommon;

namespace Executive
{
    [DesignerCategory("Code")]
    public class DutInfoService : Component, IDUTInfoService
    {
        public DutInfoService(string serialNumber, string modelNumber)
        {
            SerialNumber = serialNumber;
            ModelNumber = modelNumber;
        }

        public string SerialNumber { get; private set; }

        public string ModelNumber { get; private set; }
    }
}
