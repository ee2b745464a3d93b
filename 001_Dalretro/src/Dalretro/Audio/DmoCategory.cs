using System;
using System.Runtime.InteropServices;

namespace Dalretro.Audio
{
    /// <summary>
    /// Стандартные категории DMO
    /// </summary>
    internal sealed class DmoCategory
    {
        /// <summary>
        /// Private constructor: the class only holds static category identifiers and is never
        /// instantiated.
        /// </summary>
        private DmoCategory() { }

        /// <summary>
        /// Устройство или ПО, декодирующее аудиопоток
        /// </summary>
        public static readonly Guid AudioDecoder = new Guid(0x57f2db8b, 0xe6bb ,0x4513, 0x9D, 0x43, 0xDC, 0xD2, 0xA6, 0x59, 0x31, 0x25);

        /// <summary>
        /// Устройство или ПО, кодирующее аудиопоток
        /// </summary>
        public static readonly Guid AudioEncoder = new Guid(0x33D9A761, 0x90C8, 0x11D0, 0xBD, 0x43, 0x00, 0xA0, 0xC9, 0x11, 0xCE, 0x86);


        /// <summary>
        /// Устройство или ПО, декодирующее видеопоток
        /// </summary>
        public static readonly Guid VideoDecoder = new Guid(0x4a69b442, 0x28be ,0x4991, 0x96, 0x9C, 0xB5, 0x00, 0xAD, 0xF5, 0xD8, 0xA8);

        /// <summary>
        /// Устройство или ПО, кодирующее видеопоток
        /// </summary>
        public static readonly Guid VideoEncoder = new Guid(0x33D9A760, 0x90C8, 0x11D0, 0xBD, 0x43, 0x00, 0xA0, 0xC9, 0x11, 0xCE, 0x86);



        /// <summary>
        /// Устройство или ПО воспроизведения, применяющее DSP-эффект к аудиопотоку
        /// </summary>
        public static readonly Guid AudioEffect = new Guid(0xf3602b3f, 0x0592, 0x48df, 0xa4, 0xcd, 0x67, 0x47, 0x21, 0xe7, 0xeb, 0xeb);

        /// <summary>
        /// Устройство или ПО воспроизведения, применяющее DSP-эффект к видеопотоку
        /// </summary>
        public static readonly Guid VideoEffect = new Guid(0xd990ee14, 0x776c, 0x4723, 0xbe, 0x46 ,0x3d ,0xa2 ,0xf5, 0x6f, 0x10, 0xb9);


        /// <summary>
        /// Устройство или ПО записи, применяющее DSP-эффект к аудиопотоку.
        /// </summary>
        public static readonly Guid AudioCaptureEffect = new Guid(0xf665aaba, 0x3e09, 0x4920, 0xaa, 0x5f, 0x21, 0x98, 0x11, 0x14, 0x8f, 0x09);

    }
}
