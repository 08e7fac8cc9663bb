/*
 * Button colours; ButtonImage builds resource names from them, as in SkyWhite_Small.
 */
namespace DalneZo.Controls
{
    public enum SkyButtonColor
    {
        White,
        Orange
    }
}
