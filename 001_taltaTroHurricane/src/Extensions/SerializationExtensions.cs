/*
 * Serialize writes an object graph into BinaryFormatter bytes, and DeSerialize reads such bytes
 * back into a new graph. GeneralObjectExtensions.TryDeepCopy chains the two to duplicate an
 * object. Types in the graph that are not serializable make Serialize throw.
 */
using System;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;


namespace taltaTro.Hurricane.Extensions
{
   public static class SerializationExtensions
   {

      public static byte[] Serialize(this object baseObject)
      {
         byte[] data;
         using (MemoryStream ms = new MemoryStream())
         {
            BinaryWriter bw = new BinaryWriter(ms);
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(bw.BaseStream, baseObject);
            bw.Close();
            data = ms.ToArray();

            return data;
         }
      }

      public static object DeSerialize(this byte[] data)
      {
         // Null and zero-length input stop here with ArgumentException before they reach the
         // formatter.
         if (data == null || data.Length == 0)
            throw new ArgumentException("data is null or emtpy");

         object Result = null;

         using (MemoryStream ms = new MemoryStream(data))
         {
            BinaryFormatter bf = new BinaryFormatter();
            Result = bf.Deserialize(ms);
            ms.Close();


            return Result;
         }
      }

   }
}
