/*
 * Attribute that attaches a name and a description to whatever it marks.
 */
using System;

namespace NORLETEC.Framework.Forms.Sky
{
    internal class EventsFxAttribute : System.Attribute
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
