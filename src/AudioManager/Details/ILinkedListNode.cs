namespace AudioManager.Details
{
    /// <summary>
    /// A node of an intrusive linked list: it carries its own links.
    /// </summary>
    public interface ILinkedListNode
    {
        ILinkedListNode LLPrev { get; set; }
        ILinkedListNode LLNext { get; set; }
    }
}
