using Dalretro.Audio;

namespace About
{
}
