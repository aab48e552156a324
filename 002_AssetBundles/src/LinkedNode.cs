/// <summary>
/// Doubly linked list node that holds one avatar part slot between its neighbours.
/// </summary>
public class LinkedNode
{
    public AvatarPartSlot Item;
    public LinkedNode Next;
    public LinkedNode Previous;
}
