/*
 * Reads and writes objects as data-contract XML. TryLoad deserializes from a byte array and turns
 * any read exception into an error message, while TrySaveWithTypes builds a serializer from a root
 * type plus optional known types and passes it to TrySave, which writes to a file.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

internal sealed class ContractSerializer
{
    public static bool TryLoad(byte[] data, DataContractSerializer serializer,
        out object result, out string error)
    {
        result = null;
        error = null;
        // A null serializer returns false with error still null.
        if (serializer == null)
            return false;
        var stream = new MemoryStream(data, 0, data.Length);
        try
        {
            result = serializer.ReadObject(stream);
        }
        catch (Exception ex)
        {
            error = ex.Message;
            return false;
        }
        finally { stream.Dispose(); }
        // A read that yields null also reports failure.
        return result != null;
    }

    public static bool TrySaveWithTypes(string path, object value, Type type, Type[] knownTypes, out string error)
    {
        error = null;
        DataContractSerializer serializer;
        try
        {
            // A null knownTypes selects the single-type constructor; constructor exceptions become
            // the error text.
            serializer = knownTypes == null ? new DataContractSerializer(type) :
                new DataContractSerializer(type, knownTypes);
        }
        catch (Exception ex)
        {
            error = ex.Message;
            return false;
        }

        return TrySave(path, serializer, value);
    }

    public static bool TrySave(string path, DataContractSerializer serializer, object value)
    {
        if (serializer == null)
            return false;
        // This creates or overwrites the file at path. Only its BaseStream is used, so the
        // serializer writes bytes directly.
        var writer = new StreamWriter(path);
        try
        {
            serializer.WriteObject(writer.BaseStream, value);
        }
        finally
        {
            writer.Dispose();
        }

        // Exceptions from opening or writing the file are not caught here; they reach the caller.
        return true;
    }
}
