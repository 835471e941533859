/// <summary>
/// Mutable pair of two ints, both set together by the constructor.
/// </summary>
public struct KeyValue
{
	public int key;
	public int value;
	
	public KeyValue(int tmpKey, int tmpValue)
	{
		key = tmpKey;
		value = tmpValue;
	}
}
