/*
 * Seven read-only Guid values, set once by static initializers and reached only through the type
 * name, since the class holds no other state.
 */
using System;

namespace About
{
    /// <summary>
    /// The DMO category identifiers. Each must match the registered value in every field. The
    /// private constructor prevents instances.
    /// </summary>
    internal sealed class DmoCategoryIds
    {
        private DmoCategoryIds()
        {
        }

        public static readonly Guid AudioDecoder = new Guid(1475533707u, 59067, 17683, 157, 67, 220, 210, 166, 89, 49, 37);
        /// <summary>
        /// AudioEncoder and VideoEncoder share every field but the first, so a slip in that first
        /// number turns one category into the other or into neither.
        /// </summary>
        public static readonly Guid AudioEncoder = new Guid(869902177u, 37064, 4560, 189, 67, 0, 160, 201, 17, 206, 134);
        public static readonly Guid VideoDecoder = new Guid(1248441410, 10430, 18833, 150, 156, 181, 0, 173, 245, 216, 168);
        public static readonly Guid VideoEncoder = new Guid(869902176u, 37064, 4560, 189, 67, 0, 160, 201, 17, 206, 134);
        public static readonly Guid AudioEffect = new Guid(4083166015u, 1426, 18655, 164, 205, 103, 71, 33, 231, 235, 235);
        public static readonly Guid VideoEffect = new Guid(3650154004u, 30572, 18211, 190, 70, 61, 162, 245, 111, 16, 185);
        public static readonly Guid AudioCaptureEffect = new Guid(4133857978u, 15881, 18720, 170, 95, 33, 152, 17, 20, 143, 9);
    }
}
