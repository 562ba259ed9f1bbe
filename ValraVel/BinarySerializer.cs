/*
 * Converts objects to and from the BinaryFormatter format, either through a file or a byte array,
 * and reports success as a bool instead of throwing. Both loading paths attach OwnTypesBinder, so
 * any type name outside the allowed set makes Deserialize throw and the method returns false.
 * Every method is static and builds its own formatter, so no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

public sealed class BinarySerializer
{
    public BinarySerializer(){}
    // случай десериализации
    public static bool LoadFromFile(string p, out object x){
        // x is cleared first so that every early false return leaves the out value null.
        x=null;
        if(!File.Exists(p)) return false; // если файл не существует - выходим

        try{
            // FileShare.ReadWrite lets the file be opened even while another handle is writing to
            // it.
            using(FileStream fs=new FileStream(p, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf=new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The binder must be set before Deserialize so that every type named in the stream
                // passes through BindToType.
                bf.Binder=new OwnTypesBinder();
                x=bf.Deserialize(fs);
                fs.Close();
            }
        }catch(Exception){return false;}
        // A stream that deserializes to null is also reported as failure.
        if(x==null)return false;
        return true;
    }

    // случай сериализации (запись обьекта в файл)
    public static bool SaveToFile(string p, object x){
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf=new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        try{
            // OpenOrCreate keeps an existing file's contents, so the SetLength(0) below is what
            // truncates it; otherwise a shorter payload would leave old trailing bytes after the
            // new data.
            using(FileStream fs=new FileStream(p,FileMode.OpenOrCreate, FileAccess.Write,FileShare.None))
            {
                fs.SetLength(0);
                bf.Serialize(fs,x);
                fs.Close();
            }
        }catch(Exception)
        {
            // нельзя сериализировать
            return false;
        }
        return true;
    }

    // сериализация в память
    public static bool SerializeToBytes(object p, out byte[] x){
        x=null;
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf=new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        MemoryStream st;
        try
        {
            st=new MemoryStream(5);
            st.SetLength(0);
            // заполняем MemStream данными через БинФорматер
            bf.Serialize(st,p);
        }catch(Exception)
        {
            // не может сериализироваться
            return false;
        }
        // GetBuffer returns the whole internal buffer, which is usually larger than the written
        // data, so only st.Length bytes are copied; 40 written bytes give a 40-byte array.
        x=new byte[st.Length];
        Array.Copy(st.GetBuffer(),x,st.Length);
        st.Close();

        return true;
    }
    // десериализация из памяти
    public static bool DeserializeFromBytes(byte[] p, out object x){
        x=null;
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf=new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        bf.Binder=new OwnTypesBinder();

        MemoryStream st=new MemoryStream(p);

        try{
            // Unlike LoadFromFile, a null result here still returns true.
            x=bf.Deserialize(st);
        }catch(Exception)
        {
            return false; // не может десериализироваться
        }
        st.Close();
        return true;
    }

    // при десериализации допускаются только типы этой программы и системные типы, которые они хранят
    private sealed class OwnTypesBinder : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// An unresolved or disallowed type throws SerializationException carrying the type name,
        /// which aborts the whole deserialization.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type t=Type.GetType(typeName+", "+assemblyName);
            if(t==null || !IsOwn(t))
                throw new System.Runtime.Serialization.SerializationException(typeName);
            return t;
        }

        /// <summary>
        /// Arrays are judged by their element type, and generics only if they are List&lt;&gt; or
        /// Nullable&lt;&gt; with all arguments allowed. For example, List&lt;int[]&gt; passes
        /// through List&lt;&gt;, then int[], then the primitive int, while
        /// Dictionary&lt;string,int&gt; fails. Any other type passes only if it comes from this
        /// assembly, is a primitive, or is string, DateTime, Guid or decimal.
        /// </summary>
        private static bool IsOwn(Type t)
        {
            if(t.IsArray)
                return IsOwn(t.GetElementType());
            if(t.IsGenericType)
                return (t.GetGenericTypeDefinition()==typeof(List<>) || t.GetGenericTypeDefinition()==typeof(Nullable<>))
                    && t.GetGenericArguments().All(IsOwn);
            return t.Assembly==typeof(BinarySerializer).Assembly || t.IsPrimitive
                || t==typeof(string) || t==typeof(DateTime) || t==typeof(Guid) || t==typeof(decimal);
        }
    }
}
