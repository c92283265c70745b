/*
 * A settable index; AIndexedBinder binds its model fields once the index is positive.
 */
namespace SolreTec.Common.Tools.Indexing
{
    public interface IIndexed
    {
        int Index { get; set; }
    }
}
