namespace Mimenia.SDK
{
	// Something saved as T and restored from it.
	public interface ISerializable<T>
	{
		T Serialize();

		void Deserialize(T _data);
	}
}
