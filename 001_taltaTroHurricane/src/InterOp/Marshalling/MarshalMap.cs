using System;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using taltaTro.Hurricane.Extensions;

namespace taltaTro.Hurricane.InterOp.Marshalling
{
    /// <summary>
    /// Describes the binary layout of T: Configure maps each property at its offset, and the same
    /// description serves both to write an instance to bytes and to read one back.
    /// </summary>
    public abstract class MarshalMap<T>
    {
        private System.Text.Encoding _encoding = System.Text.Encoding.Unicode;
        private T _instance;
        private MemoryStream _stream;
        private MarshallingOperation _operation;

        public abstract long Configure(T instance, int length, long startIndex, MarshallingOperation operation);

        /// <summary>
        /// Sets the encoding of the string properties mapped after this call.
        /// </summary>
        protected void Encoding(System.Text.Encoding encoding)
        {
            _encoding = encoding;
        }

        /// <summary>
        /// Writes the property at the offset, or reads it from there and sets it on the instance at
        /// once, so a length read here can size a later string. Numbers and bool take their
        /// BitConverter size; string and byte[] take the given length.
        /// </summary>
        /// <returns>The number of bytes the property covers.</returns>
        protected long Map<TValue>(Expression<Func<T, TValue>> property, long offset, long length = 0)
        {
            var propertyInfo = (PropertyInfo)((MemberExpression)property.Body).Member;
            var type = typeof(TValue);
            var size = type == typeof(long) ? sizeof(long)
                : type == typeof(int) ? sizeof(int)
                : type == typeof(bool) ? sizeof(bool)
                : length;

            _stream.Position = offset;
            if (_operation == MarshallingOperation.Marshall)
            {
                var bytes = ToBytes(propertyInfo.GetValue(_instance)).Resize((int)size);
                _stream.Write(bytes, 0, bytes.Length);
            }
            else
            {
                var bytes = new byte[size];
                _stream.Read(bytes, 0, bytes.Length);
                propertyInfo.SetValue(_instance, FromBytes(type, bytes));
            }

            return size;
        }

        internal byte[] Marshall(T instance)
        {
            Prepare(instance, new MemoryStream(), MarshallingOperation.Marshall);
            _stream.SetLength(Configure(instance, 0, 0, _operation));

            return _stream.ToArray();
        }

        internal void Unmarshall(T instance, byte[] data, int startIndex)
        {
            Prepare(instance, new MemoryStream(data), MarshallingOperation.Unmarshall);
            Configure(instance, data.Length, startIndex, _operation);
        }

        private void Prepare(T instance, MemoryStream stream, MarshallingOperation operation)
        {
            _instance = instance;
            _stream = stream;
            _operation = operation;
        }

        private byte[] ToBytes(object value)
        {
            switch (value)
            {
                case long number:
                    return BitConverter.GetBytes(number);
                case int number:
                    return BitConverter.GetBytes(number);
                case bool flag:
                    return BitConverter.GetBytes(flag);
                case string text:
                    return _encoding.GetBytes(text);
                case byte[] data:
                    return data;
                default:
                    // a null string or byte[] covers its length with zero bytes
                    return new byte[0];
            }
        }

        private object FromBytes(Type type, byte[] bytes)
        {
            if (type == typeof(long))
            {
                return BitConverter.ToInt64(bytes, 0);
            }

            if (type == typeof(int))
            {
                return BitConverter.ToInt32(bytes, 0);
            }

            if (type == typeof(bool))
            {
                return BitConverter.ToBoolean(bytes, 0);
            }

            if (type == typeof(string))
            {
                return _encoding.GetString(bytes);
            }

            return bytes;
        }
    }
}
