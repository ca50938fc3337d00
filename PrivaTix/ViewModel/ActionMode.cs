namespace PrivaTix.ViewModel
{
    /// <summary>
    /// What the contact list does with the selected contact.
    /// </summary>
    public enum ActionMode
    {
        Edit,
        Delete
    }
}
