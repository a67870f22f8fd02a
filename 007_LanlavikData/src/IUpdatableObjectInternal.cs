namespace Lanlavik.Data
{
    /// <summary>
    /// Transitions d'état internes d'un objet modifiable.
    /// </summary>
    internal interface IUpdatableObjectInternal
    {
        void TransformToAddingObject();
        void TransformToAddingObject(bool needSetDefaultValues);
        void TransformToDeletedObject();
        void TransformDeletedToUnmodifiedObject();
    }
}
