/// <summary>
/// Pooled collection effects; the member name is the ObjectPools key.
/// </summary>
public enum CollectionType : byte
{
	Label_Num
}
