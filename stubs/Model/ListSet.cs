// Stands in for the missing framework (BraraRia.N_MODEL): a detail grid registered on a bill page
// (AddListSetMap) with its pager, entity and update panel.

namespace BraraRia.N_MODEL.Page
{
    using System.Web.UI;
    using BraraRia.N_CONTROL;

    public class ListSet
    {
        public ListSet(string pagerId, object pager, gtAjaxGridView grid, object entity, UpdatePanel updatePanel)
        {
            PagerId = pagerId;
            Pager = pager;
            Grid = grid;
            Entity = entity;
            UpdatePanel = updatePanel;
        }

        public string PagerId { get; private set; }
        public object Pager { get; private set; }
        public gtAjaxGridView Grid { get; private set; }
        public object Entity { get; private set; }
        public UpdatePanel UpdatePanel { get; private set; }
    }
}
