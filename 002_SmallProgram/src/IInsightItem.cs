/*
 * Declares a contract for items that expose an untyped header and content.
 */
namespace SmallProgram
{
    public interface IInsightItem
    {
        object Header { get; }
        object Content { get; }
    }
}
