/*
 * Plain data pair holding an id string and a text string for a mind window.
 */
namespace MindClasses
{
    public struct MindWindowParams
    {
        public string id;
        public string text;
    }
}
