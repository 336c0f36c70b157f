namespace Telvovio.General
{
    /// <summary>
    /// Společný typ objektů knihovny. Nemá žádné členy.
    /// </summary>
    public interface IGObject
    {
    }
}
