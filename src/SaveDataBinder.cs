using System;

/// <summary>
/// Lets BinaryFormatter bind only the listed types while it reads saved data, as UserInventory's
/// InventoryBinder does. Any other type name throws SerializationException.
/// </summary>
public sealed class SaveDataBinder : System.Runtime.Serialization.SerializationBinder
{
    readonly Type[] allowed;

    public SaveDataBinder(params Type[] _allowed)
    {
        allowed = _allowed;
    }

    public override Type BindToType(string assemblyName, string typeName)
    {
        // The stored names of generic types carry their arguments' old assembly names, so the name
        // is resolved first and the type itself is checked.
        Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
        if (type == null || Array.IndexOf(allowed, type) < 0)
            throw new System.Runtime.Serialization.SerializationException(typeName);
        return type;
    }
}
