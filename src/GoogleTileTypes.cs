/*
 * Enumerates five map tile kinds: hybrid, physical, street, satellite and water overlay.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;

namespace TravelMate
{
    public enum GoogleTileTypes
    {
        Hybrid,
        Physical,
        Street,
        Satellite,
        WaterOverlay
    }
}
