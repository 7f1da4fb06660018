namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// A field of a changed record: its value, and whether the update is to write it.
    /// </summary>
    public readonly struct ChangeTracked<T>
    {
        public ChangeTracked(T value, bool isChanged)
        {
            Value = value;
            IsChanged = isChanged;
        }

        public T Value { get; }

        public bool IsChanged { get; }
    }
}
