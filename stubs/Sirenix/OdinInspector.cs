// Stand-in for Odin Inspector (Sirenix.OdinInspector): editor-only layout attributes, no effect at run time.
using System;

namespace Sirenix.OdinInspector
{
    public class TableListAttribute : Attribute
    {
    }

    public class ListDrawerSettingsAttribute : Attribute
    {
        public bool ShowPaging { get; set; }
    }

    public class HorizontalGroupAttribute : Attribute
    {
        /// <summary>
        /// Ignores the group name, which Odin's attribute keeps; the width constructors below
        /// likewise.
        /// </summary>
        public HorizontalGroupAttribute(string group)
        {
        }

        public float MarginLeft { get; set; }
    }

    public class LabelWidthAttribute : Attribute
    {
        public LabelWidthAttribute(float width)
        {
        }
    }

    public class TableColumnWidthAttribute : Attribute
    {
        public TableColumnWidthAttribute(int width)
        {
        }
    }
}
