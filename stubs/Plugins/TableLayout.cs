// Stand-in for the table-layout plug-in (name.fraser.neil.plugins.tablelayout): TableLayoutData, the asset type GlobalRes keeps.
using UnityEngine;

namespace name.fraser.neil.plugins.tablelayout
{
    public class TableLayoutData : ScriptableObject
    {
    }
}
