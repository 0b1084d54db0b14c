/// <summary>
/// Something the Interactor can use; it shows InteractMessage as its prompt.
/// </summary>
public interface IIteractable
{
    string InteractMessage { get; }
}
