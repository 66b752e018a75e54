/*
 * Holds a dialog id and its pages; copies of this struct share the same Texts list.
 */
using System.Collections.Generic;

namespace MiniWindow
{
public struct DialogParams
{
    public string Id { get; set; }
    public List<DialogSystem.DialogText> Texts { get; set; }
    }
}
