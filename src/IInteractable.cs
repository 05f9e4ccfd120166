/// <summary>
/// Something that can be interacted with; each implementer decides what the returned bool reports.
/// </summary>
public interface IInteractable
{
    bool Interact();
}
