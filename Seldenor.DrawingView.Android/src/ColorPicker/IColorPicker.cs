using System.Threading.Tasks;
using Color = Android.Graphics.Color;

namespace Seldenor.DrawingView.Android.ColorPicker
{
    public interface IColorPicker
    {
        /// <summary>
        /// Shows the colour dialog with the given colour selected. Gives the chosen colour, or
        /// null when the dialog is closed without a choice.
        /// </summary>
        Task<Color?> PickColorAsync(Color initialColor);
    }
}
