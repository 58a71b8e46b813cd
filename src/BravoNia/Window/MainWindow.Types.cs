using System.Windows.Controls;
using System.Windows.Media;
using BravoNia.Model;

namespace BravoNia.Window
{
    public partial class MainWindow
    {
        private delegate void FrameHandler(byte[] frame);

        private delegate void SetPortColorDelegate(int index, string color);

        private delegate void SetPortModelColorDelegate(MultiplePortModel model, string color);

        private delegate void SetPortStatusDelegate(int index, string status, Brush statusColor, string color, bool highlight);

        private delegate void ResetMultipleUiDelegate(bool clearPorts);

        /// <summary>
        /// Finds the product whose id the search reply carries.
        /// </summary>
        private class ProductLookup
        {
            public string ProductId;

            public bool Matches(ProductModel p)
            {
                return p.productValue == ProductId;
            }
        }

        /// <summary>
        /// Finds the product of the model name that the multi-port rows carry.
        /// </summary>
        private class ModelNameFilter
        {
            public string ModelName;

            public bool Matches(ProductModel p)
            {
                return p.name == ModelName;
            }
        }

        /// <summary>
        /// Picks the six preset boxes of the multi-port quick settings by name.
        /// </summary>
        private static class PredicateCache
        {
            public static class ElementSelectors
            {
                public static bool IsVoltageBox(TextBox box)
                {
                    return box.Name.IndexOf("MultiVsetText") != -1;
                }

                public static bool IsCurrentBox(TextBox box)
                {
                    return box.Name.IndexOf("MultiIsetText") != -1;
                }
            }
        }

        /// <summary>
        /// Finds the grid row of the unit whose address is in byte 0 of the echo.
        /// </summary>
        private class StatusFrameFilter
        {
            public byte[] Frame;

            public bool Matches(MultiplePortModel m)
            {
                return (m.SlaveAddress ?? "") == Frame[0].ToString().PadLeft(3, '0');
            }
        }

        private class DeviceFrameFilter
        {
            public string SlaveAddress;

            public bool Matches(MultiplePortModel m)
            {
                return (m.SlaveAddress ?? "") == SlaveAddress;
            }
        }
    }
}
