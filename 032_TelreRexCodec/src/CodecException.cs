using System;

namespace TelreRex.Codec
{
    /// <summary>
    /// 编解码器异常
    /// </summary>
    public class CodecException : Exception
    {
        /// <summary>
        /// 错误代码
        /// </summary>
        public int ErrorCode { get; }

        /// <summary>
        /// 初始化异常实例
        /// </summary>
        public CodecException()
        {
        }

        /// <summary>
        /// 使用消息初始化异常实例
        /// </summary>
        /// <param name="message">异常消息</param>
        public CodecException(string message) : base(message)
        {
        }

        /// <summary>
        /// 使用错误码和消息初始化异常实例
        /// </summary>
        /// <param name="errorCode">错误代码</param>
        /// <param name="message">异常消息</param>
        public CodecException(int errorCode, string message) : base(message)
        {
            // Only this constructor and the next one set ErrorCode. The other constructors leave
            // it at 0, so a 0 code can also mean no code was given.
            ErrorCode = errorCode;
        }

        /// <summary>
        /// 使用错误码、消息和内部异常初始化异常实例
        /// </summary>
        /// <param name="errorCode">错误代码</param>
        /// <param name="message">异常消息</param>
        /// <param name="innerException">内部异常</param>
        public CodecException(int errorCode, string message, Exception innerException) : base(message, innerException)
        {
            // The code is kept alongside the inner exception, so callers can read both.
            ErrorCode = errorCode;
        }

        /// <summary>
        /// 使用消息和内部异常初始化异常实例
        /// </summary>
        /// <param name="message">异常消息</param>
        /// <param name="innerException">内部异常</param>
        public CodecException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
