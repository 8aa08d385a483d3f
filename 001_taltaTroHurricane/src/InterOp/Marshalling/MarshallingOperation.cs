namespace taltaTro.Hurricane.InterOp.Marshalling
{
    /// <summary>
    /// The direction in which a <see cref="MarshalMap{T}"/> is run.
    /// </summary>
    public enum MarshallingOperation
    {
        Marshall,
        Unmarshall
    }
}
