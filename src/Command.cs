/// Command List!
public enum Command
{
    None,
    PlazaRoom,
}
