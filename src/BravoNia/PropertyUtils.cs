using System;
using System.Windows.Controls;

namespace BravoNia
{
    public static class PropertyUtils
    {
        // Pick the voltage and the current boxes of the quick-setting presets by name.
        public static readonly Func<TextBox, bool> VoltageTextBoxWhere = box => box.Name.Contains("Voltage");

        public static readonly Func<TextBox, bool> CurrentTextBoxWhere = box => box.Name.Contains("Current");
    }
}
