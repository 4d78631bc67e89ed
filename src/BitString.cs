/// <summary>
/// Plain pair of public ints, a length and a value, with no behaviour.
/// </summary>
class BitString
{
    public int len;
    public int val;
}
