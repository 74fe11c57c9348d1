/*
 * Builds the default item list by copying the premade tasks and premade bundles into new lists and
 * handing both to a CYROREXItemList.
 */
using EvraVio.CYROREX.Model.Task;
using System.Linq;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public static class CYROREXTaskDocumentBuilder
    {
        public static CYROREXItemList BuildDefaultDocumentItems()
        {

            var tasks = PremadeTaskList.Tasks;
            var bundles = PremadeBundleList.Bundles;



            return new CYROREXItemList(tasks.ToList(), bundles.ToList());
        }

    }
}
