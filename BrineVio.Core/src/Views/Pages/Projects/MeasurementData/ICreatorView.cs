/*
 * Lets callers attempt a save and move focus among the quantity, new text, formula and default
 * fields.
 */
namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    public interface ICreatorView
    {
        void TrySave();

        void FocusQuantintyField();

        void FocusNewTextField();

        void FocusFormulaField();

        void FocusDefaultField();
    }
}
