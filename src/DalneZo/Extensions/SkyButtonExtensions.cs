using System.Drawing;
using DalneZo.Controls;
using DalneZo.Properties;

namespace DalneZo.Extensions
{
    public static class SkyButtonExtensions
    {
        /// <summary>
        /// The button image of a colour and size from the resources, e.g. SkyOrange_Small, SkyOrangeHover_Small
        /// (state "Hover") or SkyOrange_Small_Disabled (state "Disabled").
        /// </summary>
        public static Image ButtonImage(this SkyButtonColor color, SkyButtonSize size, string state = "")
        {
            string name = "Hover" == state ? $"Sky{color}Hover_{size}" : "Disabled" == state ? $"Sky{color}_{size}_Disabled" : $"Sky{color}_{size}";
            return (Image)Resources.ResourceManager.GetObject(name, Resources.Culture);
        }
    }
}
