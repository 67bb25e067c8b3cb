/*
 * Lists four pages in order, numbered 0 for FormGuide through 3 for Close.
 */
namespace MelriZa
{
    public enum PageIndex
    {
        FormGuide,
        FormUpdater,
        FormCongratulation,
        Close,
    }
}
