using System;
using System.IO;

namespace SevenZip
{
    /// <summary>
    /// ICodeProgress interface
    /// </summary>
    public interface ICodeProgress
    {
        /// <summary>
        /// Callback progress.
        /// </summary>
        /// <param name="inSize">
        /// input size. -1 if unknown.
        /// </param>
        /// <param name="outSize">
        /// output size. -1 if unknown.
        /// </param>
        void SetProgress (long inSize, long outSize);
    }
    /// <summary>
    /// ISetCoderProperties interface
    /// </summary>
    public interface ISetCoderProperties
    {
        /// <summary>
        /// Each property in the array pairs with the id at the same index.
        /// </summary>
        void SetCoderProperties (CoderPropID[] propIDs, object[] properties);
    }

    public interface ISetDecoderProperties
    {
        /// <summary>
        /// Takes the raw property bytes that were written with WriteCoderProperties.
        /// </summary>
        void SetDecoderProperties (Byte[] properties);
    }

    public interface IWriteCoderProperties
    {
        /// <summary>
        /// Writes the encoder's properties to the stream so a decoder can read them back.
        /// </summary>
        void WriteCoderProperties (System.IO.Stream outStream);
    }
}
