/*
 * Writes any object graph to a file with BinaryFormatter and reads it back, logging serialization
 * failures to the Unity console and then rethrowing them. Load attaches SaveDataBinder, so every
 * type named in the stream is resolved and checked before it is built. Types are rejected if they
 * come from outside this assembly and the core library, are delegates, or sit under the
 * reflection, runtime or security namespaces, with array element types and generic arguments
 * checked recursively. Save installs no binder. Load returns null when the file does not exist.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
public static class BinarySaver
{
    sealed class SaveDataBinder : SerializationBinder
    {
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            // With throwOnError false, an unresolvable name yields null, so unknown types go down
            // the same rejection path as disallowed ones.
            System.Type type = System.Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null || !IsAllowed(type))
                throw new SerializationException("Type not allowed in save data: " + typeName);
            return type;
        }

        static bool IsAllowed(System.Type type)
        {
            // Arrays are judged by their element type, e.g. int[][] recurses twice and is accepted
            // because int is a core-library type.
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            System.Reflection.Assembly asm = type.Assembly;
            // Only this assembly's own types and core-library types pass; a type from any other
            // assembly, including the Unity engine's, is refused.
            if (asm != typeof(BinarySaver).Assembly && asm != typeof(object).Assembly)
                return false;
            if (typeof(System.Delegate).IsAssignableFrom(type))
                return false;
            string fullName = type.FullName ?? string.Empty;
            if (fullName.StartsWith("System.DelegateSerializationHolder")
                || fullName.StartsWith("System.Reflection")
                || fullName.StartsWith("System.Runtime")
                || fullName.StartsWith("System.Security"))
                return false;
            // A generic type passes only if every argument does, e.g. List<T> needs T itself to be
            // allowed.
            if (type.IsGenericType)
            {
                foreach (System.Type argument in type.GetGenericArguments())
                {
                    if (!IsAllowed(argument))
                        return false;
                }
            }
            return true;
        }
    }

    public static void Save(object obj, string fileName)
    {
        // FileMode.Create overwrites any existing file before serialization starts.
        FileStream filestream = new FileStream(fileName, FileMode.Create);
        BinaryFormatter bformatter = new BinaryFormatter();
        try
        {
            bformatter.Serialize(filestream, obj);
        }
        catch (System.Runtime.Serialization.SerializationException ex)
        {
            Debug.Log("Failed to serialize. Reason: " + ex.Message);
            throw;
        }
        finally
        {
            // Closing in finally releases the file handle both on success and when Serialize
            // throws.
            filestream.Close();
        }
    }

    public static object Load(string fileName)
    {
        // A missing file is reported as null rather than an exception, so callers must check for
        // null.
        if (!File.Exists(fileName))
            return null;
        FileStream filestream = new FileStream(fileName, FileMode.Open);
        object obj = null;
        try
        {
            BinaryFormatter bformatter = new BinaryFormatter();
            // The binder must be set before Deserialize so that every type in the stream passes
            // through BindToType.
            bformatter.Binder = new SaveDataBinder();
            obj = bformatter.Deserialize(filestream);
        }
        catch (System.Runtime.Serialization.SerializationException ex)
        {
            Debug.Log("Failed to deserialize. Reason: " + ex.Message);
            throw;
        }
        finally
        {
			filestream.Close();
        }
        return obj;
    }



}
