/*
 * Finds the first ListView item whose Tag is the given object.
 */
using System.Windows.Forms;

public sealed class ListViewHelper
{
    public ListViewHelper(){}

    /// <summary>Поиск элемента в ListView по Tag
    /// </summary>
    public static bool FindItemByTag(ListView p, object x, out ListViewItem y)
    {
        y=null;
        // == on object compares references, so an equal but distinct object never matches.
        foreach(ListViewItem i in p.Items) if(i.Tag==x) {y=i; return true;}
        return false;
    }
}
