/*
 * Wraps a DirectX Media Object audio effect, a COM object bound from a moniker display name of the
 * "@device:dmo:" form held in the constants below, and pushes PCM bytes through it. The
 * constructor binds the effect once into mediaObject, which Params, the processing methods and the
 * property-page call then share. Params reads the effect's parameter descriptions through
 * IMediaParamInfo and wraps each one in a typed DmoParam. Static helpers list the effects of a
 * category through the system device enumerator, and the file routines stream a wave file through
 * a freshly bound effect in 4000-byte chunks. Each processing path first picks type index 0 for
 * output stream 0 and then for input stream 0.
 */
using System;
using System.Collections.Generic;

using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.IO;
using System.Reflection;
using About;
using Strings;

namespace Dalretro.Audio
{
    /// <summary>
    /// AudioEffect
    /// </summary>
    public class AudioEffect
    {
        /// <summary>
        /// ACMEffect_Chorus
        /// </summary>
        internal const string ChorusEffectClsid = "@device:dmo:{EFE6629C-81F7-4281-BD91-C9D604A95AF6}{F3602B3F-0592-48DF-A4CD-674721E7EBEB}";
        /// <summary>
        /// ACMEffect_Compressor
        /// </summary>
        internal const string CompressorEffectClsid = "@device:dmo:{EF011F79-4000-406D-87AF-BFFB3FC39D57}{F3602B3F-0592-48DF-A4CD-674721E7EBEB}";
        /// <summary>
        /// ACMEffect_Distortion
        /// </summary>
        internal const string DistortionEffectClsid = "@device:dmo:{EF114C90-CD1D-484E-96E5-09CFAF912A21}{F3602B3F-0592-48DF-A4CD-674721E7EBEB}";
        /// <summary>
        /// ACMEffect_Echo
        /// </summary>
        internal const string EchoEffectClsid = "@device:dmo:{EF3E932C-D40B-4F51-8CCF-3F98F1B29D5D}{F3602B3F-0592-48DF-A4CD-674721E7EBEB}";
        /// <summary>
        /// ACMEffect_Flanger
        /// </summary>
        internal const string FlangerEffectClsid = "@device:dmo:{EFCA3D92-DFD8-4672-A603-7420894BAD98}{F3602B3F-0592-48DF-A4CD-674721E7EBEB}";
        /// <summary>
        /// ACMEffect_Gargle
        /// </summary>
        internal const string GargleEffectClsid = "@device:dmo:{DAFD8210-5711-4B91-9FE3-F75B7AE279BF}{F3602B3F-0592-48DF-A4CD-674721E7EBEB}";
        /// <summary>
        /// ACMEffect_Reverb
        /// </summary>
        internal const string I3DL2ReverbEffectClsid = "@device:dmo:{EF985E71-D5C7-42D4-BA4D-2D073E2E96F4}{F3602B3F-0592-48DF-A4CD-674721E7EBEB}";

        /// <summary>
        /// ACMEffect_Equalizer
        /// </summary>
        internal const string ParamEqEffectClsid = "@device:dmo:{120CED89-3BF4-4173-A132-3CB406CF3231}{F3602B3F-0592-48DF-A4CD-674721E7EBEB}";
        /// <summary>
        /// ACMEffect_WavesReverb
        /// </summary>
        internal const string WavesReverbEffectClsid = "@device:dmo:{87FC0268-9A55-4360-95AA-004A1D9DE26C}{F3602B3F-0592-48DF-A4CD-674721E7EBEB}";
        /// <summary>
        /// Holds the same result code that DmoResults names E_NoMoreItems, the code an effect
        /// returns once a type or item index runs past its last entry.
        /// </summary>
        private const Int32 DmoNoMoreItems = DmoResults.E_NoMoreItems;
        /// <summary>
        /// An array of DmoParam objects that define the effect parameters.
        /// </summary>
        public DmoParam[] Params
        {
            // Builds the wrapper array on the first read that finds IMediaParamInfo and caches it
            // in parameters, so later reads return the same DmoParam objects.
            get
            {
                // Once the cache is filled, none of the COM calls below run again, and each
                // parameter object keeps its identity across reads.
                if (parameters == null)
                {
                    // Parameters are only read through the IMediaParamInfo view; an effect without
                    // it gets an empty array, which is not cached, so every read repeats the cast.
                    NativeDefinitions.IMediaParamInfo host = this.mediaObject as NativeDefinitions.IMediaParamInfo;
                    if (host == null)
                        return new DmoParam[0];
                    // The same media object is handed to each parameter as its IMediaParams, so
                    // reads and writes on a parameter reach this effect.
                    NativeDefinitions.IMediaParams configStore = this.mediaObject as NativeDefinitions.IMediaParams;
                    Int32 count;
                    // The count sets the array length; a count of zero yields an empty array, and
                    // that array is cached.
                    Int32 hr = host.GetParamCount(out count);
                    // Each COM result goes through HResultChecker.Check before its out value is
                    // used.
                    HResultChecker.Check(hr);
                    parameters = new DmoParam[count];
                    for (Int32 i = 0; i < count; i++)
                    {
                        NativeDefinitions.ParamInfo info;
                        // Index i addresses the parameter both here and later in the DmoParam, so
                        // slot i of the array matches parameter i of the effect.
                        hr = host.GetParamInfo(i, out info);
                        HResultChecker.Check(hr);
                        IntPtr textPointer;
                        // GetParamText hands back a block of task memory that the caller owns, so
                        // it is freed with FreeCoTaskMem in the finally, even when parsing throws.
                        hr = host.GetParamText(i, out textPointer);
                        HResultChecker.Check(hr);
                        String name;
                        String edition;
                        String[] theList;
                        try
                        {
                            // Only the enum texts reach a parameter object; each wrapper takes its
                            // label from info.Label.
                            ParseParameterText(textPointer, out name, out edition, out theList);
                        }
                        finally
                        {
                            Marshal.FreeCoTaskMem(textPointer);
                        }
                        // The kind of wrapper follows info.Type. A type value that no case lists
                        // leaves that slot of the array null.
                        switch (info.Type)
                        {
                            case NativeDefinitions.DmoParamType.Bool:
                                parameters[i] = new DmoBoolParam(info.Label, configStore, i, info);
                                break;
                            case NativeDefinitions.DmoParamType.Enum:
                                // The enum wrapper also receives the texts parsed from the block,
                                // one per enum value in the order the block lists them.
                                parameters[i] = new DmoEnumParam(info.Label, theList, configStore, i, info);
                                break;
                            case NativeDefinitions.DmoParamType.Float:
                                parameters[i] = new DmoFloatParam(info.Label, configStore, i, info);
                                break;
                            case NativeDefinitions.DmoParamType.Int:
                                parameters[i] = new DmoIntParam(info.Label, configStore, i, info);
                                break;
                            case NativeDefinitions.DmoParamType.Max:
                                // This wrapper gets only a label and a string-table text, with no
                                // store or index, so it is not tied to the effect.
                                parameters[i] = new DmoParam(info.Label, StringTable.Text0());
                                break;
                        }
                    }
                }
                return parameters;
            }
        }
        /// <summary>
        /// Cache for Params; it stays null until the first read that finds IMediaParamInfo.
        /// </summary>
        private DmoParam[] parameters;

        /// <summary>
        /// Forwards to EnumerateEffects; the category GUID selects which effect class the device
        /// enumerator lists.
        /// </summary>
        private static NamePair[] GetEffectInfos(System.Guid category)
        {
            return EnumerateEffects(category);
        }
        /// <summary>
        /// Creates an instance of the ChorusAudioEffect class and returns it.
        /// </summary>
        /// <returns>
        /// A ChorusAudioEffect class if an object is created.
        /// </returns>
        public static ChorusAudioEffect CreateChorusAudioEffect()
        {
            // Each factory method here only runs the matching subclass constructor and returns the
            // new object.
            return new ChorusAudioEffect();
        }
        /// <summary>
        /// Creates an instance of the CompressorAudioEffect class and returns it.
        /// </summary>
        /// <returns>
        /// A CompressorAudioEffect class if an object is created.
        /// </returns>
        public static CompressorAudioEffect CreateCompressorAudioEffect()
        {
            return new CompressorAudioEffect();
        }
        /// <summary>
        /// Creates an instance of the DistortionAudioEffect class and returns it.
        /// </summary>
        /// <returns>
        /// A DistortionAudioEffect class if an object is created.
        /// </returns>
        public static DistortionAudioEffect CreateDistortionAudioEffect()
        {
            return new DistortionAudioEffect();
        }
        /// <summary>
        /// Creates an instance of the EchoAudioEffect class and returns it.
        /// </summary>
        /// <returns>
        /// A EchoAudioEffect class if an object is created.
        /// </returns>
        public static EchoAudioEffect CreateEchoAudioEffect()
        {
            return new EchoAudioEffect();
        }
        /// <summary>
        /// Creates an instance of the FlangerAudioEffect class and returns it.
        /// </summary>
        /// <returns>
        /// A FlangerAudioEffect class if an object is created.
        /// </returns>
        public static FlangerAudioEffect CreateFlangerAudioEffect()
        {
            return new FlangerAudioEffect();
        }
        /// <summary>
        /// Creates an instance of the GargleAudioEffect class and returns it.
        /// </summary>
        /// <returns>
        /// A GargleAudioEffect class if an object is created.
        /// </returns>
        public static GargleAudioEffect CreateGargleAudioEffect()
        {
            return new GargleAudioEffect();
        }
        /// <summary>
        /// Creates an instance of the I3DL2ReverbAudioEffect class and returns it.
        /// </summary>
        /// <returns>
        /// A I3DL2ReverbAudioEffect class if an object is created.
        /// </returns>
        public static I3DL2ReverbAudioEffect CreateI3DL2ReverbAudioEffect()
        {
            return new I3DL2ReverbAudioEffect();
        }
        /// <summary>
        /// Creates an instance of the ParamEqAudioEffect class and returns it.
        /// </summary>
        /// <returns>
        /// A ParamEqAudioEffect class if an object is created.
        /// </returns>
        public static ParamEqAudioEffect CreateParamEqAudioEffect()
        {
            return new ParamEqAudioEffect();
        }
        /// <summary>
        /// Creates an instance of the WavesReverbAudioEffect class and returns it.
        /// </summary>
        /// <returns>
        /// A WavesReverbAudioEffect class if an object is created.
        /// </returns>
        public static WavesReverbAudioEffect CreateWavesReverbAudioEffect()
        {
            return new WavesReverbAudioEffect();
        }
        #region Internal methods

        /// <summary>
        /// Binds the moniker to its property bag and reads one named property from it. Any
        /// exception along the way gives null instead of an error, and the bag object is released
        /// whether or not the read succeeded.
        /// </summary>
        private static string GetFriendlyName(IMoniker moniker)
        {
            NativeDefinitions.IPropertyBag bag = null; string name = null; object bagObject = null; object value = null;
            try
            {
                // The interface GUID of IPropertyBag is the riid that BindToStorage is asked for.
                Guid bagId = typeof(NativeDefinitions.IPropertyBag).GUID;
                moniker.BindToStorage(null, null, ref bagId, out bagObject);
                bag = (NativeDefinitions.IPropertyBag)bagObject;
                // The property name comes from the string table; the result code is not checked,
                // so a failed read leaves value unset and the name comes out null.
                Int32 hr = bag.Read(StringTable.Text185(), out value, null);
                // The as cast turns a value that is not a string into null rather than throwing.
                name = value as string;
            }
            catch
            {
                // Every failure, including a failing BindToStorage, ends here, so callers see null
                // rather than an exception.
                name = null;
            }
            finally
            {
                bag = null;
                if (bagObject != null)
                {
                    // Releases the runtime wrapper's reference to the bag so the COM object is not
                    // kept alive until finalization.
                    Marshal.ReleaseComObject(bagObject); bagObject = null;
                }
            }
            return name;
        }
        /// <summary>
        /// Lists the DMOs of one category as pairs of friendly name and display name, keeping the
        /// enumerator's order. A failure while reading a moniker releases that moniker and the
        /// enumerator, then rethrows.
        /// </summary>
        private static NamePair[] EnumerateEffects(System.Guid category)
        {
            Int32 hr; NamePair[] result; System.Collections.Generic.List<NamePair> list = new System.Collections.Generic.List<NamePair>();
            // Creating DevEnumCreator makes the system device enumerator; the cast asks it for
            // ICreateDevEnum.
            IEnumMoniker enumerator; NativeDefinitions.ICreateDevEnum devEnum = (NativeDefinitions.ICreateDevEnum)new NativeDefinitions.DevEnumCreator();
            // The DevMonDmo flag limits the enumerator to DMO monikers.
            hr = devEnum.CreateClassEnumerator(category, out enumerator, NativeDefinitions.ClassEnumeratorFlags.DevMonDmo);
            // CreateClassEnumerator returns S_FALSE (1) for an empty or unknown category, and then
            // gives no enumerator. This branch returns an empty array without touching the
            // enumerator.
            if (hr == 1)
            {
                #region Empty
                result = new NamePair[0];
                #endregion
            }
            else
            {
                #region List
                try
                {
                    // A one-element array is reused for every Next call, so monikers[0] holds the
                    // current moniker.
                    IMoniker[] monikers = new IMoniker[1];
                    // Next returns 0 (S_OK) while it fetches one moniker, and any other value ends
                    // the loop; the fetched count is not asked for.
                    while (enumerator.Next(celt: 1, rgelt: monikers, pceltFetched: IntPtr.Zero) == 0)
                    {
                        String displayName; String friendlyName; NamePair pair;
                        try
                        {
                            // The display name is the string BindMediaObject later parses, of the
                            // same form as the constants above.
                            monikers[0].GetDisplayName(null, null, out displayName);
                            friendlyName = GetFriendlyName(monikers[0]);
                            // The friendly name may be null when the property bag read failed; the
                            // pair is still added.
                            pair = new NamePair(friendlyName, displayName);
                            list.Add(pair);
                            // Each moniker is released as soon as its two names are read.
                            Marshal.ReleaseComObject(monikers[0]);
                        }
                        catch
                        {
                            // A moniker whose reading fails is released before the exception is
                            // rethrown; the finally then still releases the enumerator.
                            Marshal.ReleaseComObject(monikers[0]);
                            throw;
                        }
                    }
                }
                finally
                {
                    // Runs on normal exit and when a moniker read rethrows, so the enumerator is
                    // released in both cases.
                    Marshal.ReleaseComObject(enumerator);
                }
                // Copies the collected pairs into a fixed array in the order the enumerator
                // returned them.
                result = new NamePair[list.Count];
                list.CopyTo(result);
                #endregion
            }
            return result;
        }
        /// <summary>
        /// Each call binds a new, separate COM effect, so two calls with the same name never share
        /// state.
        /// </summary>
        private static AudioEffect CreateEffect(String displayName)
        {
            return new AudioEffect(displayName);
        }
        private static AudioEffect CreateEffect(NamePair effect)
        {
            // Passes the pair's Value() on as the display name to bind.
            return CreateEffect(effect.Value());
        }

        /// <summary>
        /// Binding happens at once, so a display name that cannot be parsed or bound makes the
        /// constructor throw.
        /// </summary>
        internal AudioEffect(String displayName)
        {
            this.displayName = displayName;
            mediaObject = BindMediaObject(displayName);
        }
        /// <summary>
        /// Splits a block of consecutive null-terminated UTF-16 strings: name, unit, then zero or
        /// more enum texts, ended by an empty string. A block holding "Mode", "", "On", "Off" and
        /// then a lone null char gives name "Mode", unit "" and enumTexts {"On","Off"}.
        /// </summary>
        private static void ParseParameterText(IntPtr text, out String name, out String unit, out String[] enumTexts)
        {
            Int32 count = 0;
            String autoName = Marshal.PtrToStringAuto(text);
            name = Marshal.PtrToStringUni(text);
            // Moves past the name and its terminator, two bytes per UTF-16 char: for "Mode" that
            // is (4 + 1) * 2 = 10 bytes.
            text = new IntPtr(text.ToInt64() + (name.Length + "\0".Length) * 2);
            unit = Marshal.PtrToStringUni(text);
            // An empty unit still moves the pointer by one terminator, (0 + 1) * 2 = 2 bytes.
            text = new IntPtr(text.ToInt64() + (unit.Length + "\0".Length) * 2);

            // The first pass only counts the enum texts, so the array can be sized before the
            // second pass copies them.
            IntPtr p = text;
            // A zero 16-bit char at a string start is the empty string that ends the list; for a
            // parameter with no enum texts this holds at once and count stays 0.
            while (Marshal.ReadInt16(p) != 0)
            {
                String s = Marshal.PtrToStringUni(p);
                p = new IntPtr(p.ToInt64() + (s.Length + "\0".Length) * 2); count++;
            }
            enumTexts = new String[count];
            for (int n = 0; n < count; n++)
            {
                // The second pass walks the same strings from the same start, now storing each
                // one.
                enumTexts[n] = Marshal.PtrToStringUni(text); text = new IntPtr(text.ToInt64() + (enumTexts[n].Length + "\0".Length) * 2);
            }
        }

        private IntPtr OutputFormat
        {
            get { return outputFormat; }
            set { outputFormat = value; }
        }
        /// <summary>
        /// Picks type index 0 of output stream 0 and sets it as the current output type, then keeps
        /// that type's format pointer in outputFormat.
        /// </summary>
        private void ApplyOutputType()
        {
            NativeDefinitions.IMediaObjectTypes x = mediaObject as NativeDefinitions.IMediaObjectTypes;
            NativeDefinitions.DmoMediaType format = new NativeDefinitions.DmoMediaType();
            int hr;
            hr = x.GetOutputType(0, 0, format);
            // AudioCompressionManager turns the raw format block behind the pointer into a
            // WaveFormat.
            WaveFormat decodingWaveFormat = AudioCompressionManager.GetWaveFormat(format.FormatPointer);

            NativeDefinitions.DmoMediaType types;
            hr = x.GetOutputCurrentType(0, out types);
            hr = x.SetOutputType(0, format, NativeDefinitions.DmoSetTypeFlags.None);
            outputFormat = format.FormatPointer;
        }
        /// <summary>
        /// The same steps for input stream 0: type index 0 is set first, and its format pointer is
        /// kept in inputFormat.
        /// </summary>
        private void ApplyInputType()
        {
            NativeDefinitions.IMediaObjectTypes x = mediaObject as NativeDefinitions.IMediaObjectTypes;
            NativeDefinitions.DmoMediaType format = new NativeDefinitions.DmoMediaType();
            int hr;
            hr = x.GetInputType(0, 0, format);
            hr = x.SetInputType(0, format, NativeDefinitions.DmoSetTypeFlags.None);
            WaveFormat encodingWaveFormat = AudioCompressionManager.GetWaveFormat(format.FormatPointer);
            inputFormat = format.FormatPointer;
        }
        private IntPtr InputFormat
        {
            get { return inputFormat; }
            set { inputFormat = value; }
        }
        /// <summary>
        /// Walks output type indexes 0, 1, 2 and so on until GetOutputType returns a nonzero
        /// result. With three types, indexes 0 to 2 succeed, index 3 fails and the loop stops. The
        /// same DmoMediaType object is refilled on each step.
        /// </summary>
        private void EnumerateOutputTypes()
        {
            NativeDefinitions.IMediaObjectTypes x = mediaObject as NativeDefinitions.IMediaObjectTypes;
            NativeDefinitions.DmoMediaType format = new NativeDefinitions.DmoMediaType();
            int hr = 0; int c = 0;
            while (hr == 0)
            {
                hr = x.GetOutputType(0, c, format);
                if (hr == 0)
                {
                    WaveFormat decodingWaveFormat = AudioCompressionManager.GetWaveFormat(format.FormatPointer);
                }
                c++;
            }
        }
        /// <summary>
        /// Walks the input types of stream 0 in the same way, stopping at the first index that
        /// gives a nonzero result.
        /// </summary>
        private void EnumerateInputTypes()
        {
            NativeDefinitions.IMediaObjectTypes x = mediaObject as NativeDefinitions.IMediaObjectTypes;
            NativeDefinitions.DmoMediaType format = new NativeDefinitions.DmoMediaType();
            int hr = 0; int c = 0;
            while (hr == 0)
            {
                hr = x.GetInputType(0, c, format);
                if (hr == 0)
                {
                    WaveFormat encodingWaveFormat = AudioCompressionManager.GetWaveFormat(format.FormatPointer);
                }
                c++;
            }
        }

        /// <summary>Gets a value indicating whether the effect can process data in place.</summary>
        public Boolean HasProcessInPlace => mediaObject as NativeDefinitions.IMediaObjectInPlace != null;

        /// <summary>Processes data in-place without copying the input buffer to an output buffer.</summary>
        /// <param name="format">Pointer to the structure format.</param>
        /// <param name="data">Buffer with the stream data.</param>
        /// <returns>True - if successful. Otherwise, false.</returns>
        public Boolean ProcessInPlace(IntPtr format, Byte[] data)
        {
            // The pinned array is handed to the effect, so on success the array passed in holds
            // the processed samples. The result is true only when Process returned 0.
            return ProcessBufferInPlace(mediaObject, data) == 0;
        }

        /// <summary>
        /// Copies the whole array into a new MediaBuffer of the same size and queues it on input
        /// stream 0 with no flags and zero times. ProcessOutput then collects what the effect made
        /// from it.
        /// </summary>
        private Boolean ProcessInput(IntPtr format, Byte[] data)
        {
            NativeDefinitions.IMediaObjectTypes h = mediaObject as NativeDefinitions.IMediaObjectTypes;
            MediaBuffer inputBuffer = new MediaBuffer(data.Length);
            inputBuffer.LoadData(data, data.Length);
            int hr = h.ProcessInput(0, inputBuffer, NativeDefinitions.DmoInputFlags.None, 0L, 0L);
            return hr == 0;
        }
        /// <summary>
        /// Gives the effect one output buffer whose capacity is the current length of data, then
        /// replaces data with a new array sized to the buffer's length after the call.
        /// </summary>
        private Boolean ProcessOutput(ref IntPtr format, ref Byte[] data)
        {
            NativeDefinitions.IMediaObjectTypes h = mediaObject as NativeDefinitions.IMediaObjectTypes;
            Int32 hr0;
            Int32 hr;
            NativeDefinitions.DmoOutputDataBuffer outputBuffer = new NativeDefinitions.DmoOutputDataBuffer();
            outputBuffer.Status = NativeDefinitions.DmoInputDataFlags.None;
            MediaBuffer h1 = new MediaBuffer(data.Length);
            outputBuffer.Buffer = h1;
            // One output stream, so the buffer array passed in has exactly one entry.
            hr = h.ProcessOutput(0, 1, new NativeDefinitions.DmoOutputDataBuffer[] { outputBuffer }, out hr0);
            Byte[] array = new Byte[h1.Length];
            h1.RetrieveData(array, 0); data = array;
            return hr == 0;
        }

        /// <summary>Processes data in-place without copying the input buffer to an output buffer.</summary>
        private Boolean ProcessDataInPlace(IntPtr format, ref Byte[] data)
        {
            return ProcessBufferInPlace(mediaObject, data) == 0;
        }

        /// <summary>Shows the property pages of the effect.</summary>
        /// <param name="owner">Handle of the owner window.</param>
        /// <returns>True - if successful. Otherwise, false.</returns>
        private Boolean ShowPropertyPages(IntPtr owner)
        {
            // ShowPropertyFrame returns 0 when the effect has no property host, so true does not
            // prove a dialog was shown.
            return ShowPropertyFrame(owner, mediaObject) == 0;
        }
        #endregion

        /// <summary>
        /// Parses the display name into a moniker within a new bind context and binds it to
        /// IMediaObject. The bind context and moniker are released in the finally; the returned
        /// effect belongs to the caller.
        /// </summary>
        private static NativeDefinitions.IMediaObject BindMediaObject(String displayName)
        {
            Int32 hr = 0; NativeDefinitions.IMediaObject result = null; IBindCtx bindContext = null; IMoniker moniker = null;
            try
            {
                hr = NativeDefinitions.CreateBindCtx(0, out bindContext);
                // ThrowExceptionForHR throws for a failure code and does nothing for success
                // codes.
                Marshal.ThrowExceptionForHR(errorCode: hr);
                // eaten receives how many characters of the display name were consumed by the
                // parse.
                Int32 eaten; hr = NativeDefinitions.MkParseDisplayName(bindContext, displayName, out eaten, out moniker);
                Marshal.ThrowExceptionForHR(errorCode: hr);
                Guid objectId = typeof(NativeDefinitions.IMediaObject).GUID; object boundObject;
                // This IMoniker interop method returns no HRESULT, so a failed bind arrives as an
                // exception and skips the cast below.
                moniker.BindToObject(pbc: bindContext, pmkToLeft: null, riidResult: ref objectId, ppvResult: out boundObject);
                result = (NativeDefinitions.IMediaObject)boundObject;
            }
            finally
            {
                if (bindContext != null) Marshal.ReleaseComObject(bindContext);
                if (moniker != null) Marshal.ReleaseComObject(moniker);
            }
            return result;
        }

        /// <summary>
        /// Asks the effect for its property host and its list of page CLSIDs, then shows a modal
        /// property frame for the single effect object. The return value is the GetPages result,
        /// not the frame's.
        /// </summary>
        private static Int32 ShowPropertyFrame(IntPtr owner, NativeDefinitions.IMediaObject effect)
        {
            NativeDefinitions.IDmoPropertyHost host = effect as NativeDefinitions.IDmoPropertyHost;
            if (host == null)
                return 0;
            NativeDefinitions.DmoPropertyPageInfo pages;
            Int32 hr = host.GetPages(out pages);
            if (hr == 0)
            {
                try
                {
                    object[] objects = new object[] { effect };
                    // Owner window, position 0,0, no caption, one object, the page CLSID array and
                    // locale 0.
                    NativeDefinitions.OleCreatePropertyFrame(owner, 0, 0, null, objects.Length, objects, pages.Count, pages.Elements, 0, 0, IntPtr.Zero);
                }
                finally
                {
                    // The CLSID array returned by GetPages is task memory owned by the caller,
                    // freed after the frame closes or fails.
                    Marshal.FreeCoTaskMem(pages.Elements);
                }
            }
            return hr;
        }

        /// <summary>
        /// Sets output type index 0 and then input type index 0 on stream 0, reads the latency, and
        /// runs Process over the whole pinned array with time 0. The types are set again on each
        /// call, and the returned code is Process's, since the earlier results are overwritten.
        /// </summary>
        private static Int32 ProcessBufferInPlace(NativeDefinitions.IMediaObject effect, Byte[] data)
        {
            NativeDefinitions.IMediaObjectTypes types = effect as NativeDefinitions.IMediaObjectTypes;
            Int32 inputStreams, outputStreams;
            Int32 hr = types.GetStreamCount(out inputStreams, out outputStreams);
            NativeDefinitions.DmoMediaType outputType = new NativeDefinitions.DmoMediaType();
            hr = types.GetOutputType(0, 0, outputType);
            NativeDefinitions.DmoMediaType currentType;
            hr = types.GetOutputCurrentType(0, out currentType);
            hr = types.SetOutputType(0, outputType, NativeDefinitions.DmoSetTypeFlags.None);
            WaveFormat outputWaveFormat = AudioCompressionManager.GetWaveFormat(outputType.FormatPointer);
            NativeDefinitions.DmoMediaType inputType = new NativeDefinitions.DmoMediaType();
            hr = types.GetInputType(0, 0, inputType);
            hr = types.SetInputType(0, inputType, NativeDefinitions.DmoSetTypeFlags.None);
            WaveFormat inputWaveFormat = AudioCompressionManager.GetWaveFormat(inputType.FormatPointer);
            // The in-place interface is taken from the same COM object through a cast of the types
            // view.
            NativeDefinitions.IMediaObjectInPlace inPlace = types as NativeDefinitions.IMediaObjectInPlace;
            Int64 latency;
            hr = inPlace.GetLatency(out latency);
            // Pinning keeps the garbage collector from moving the array while native code writes
            // into it through the raw address.
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                IntPtr dataPointer = handle.AddrOfPinnedObject();
                hr = inPlace.Process(data.Length, dataPointer, 0L, NativeDefinitions.DmoProcessFlags.None);
                return hr;
            }
            finally
            {
                // The pin is freed even when Process throws, so the array does not stay pinned.
                handle.Free();
            }
        }

        /// <summary>
        /// Binds a new effect, sets output and then input type index 0 of stream 0, and writes the
        /// processed data to a new file whose name is fileName plus a string-table suffix. Each
        /// 4000-byte chunk makes one ProcessInput and one ProcessOutput call; the effect is
        /// released after both files are closed.
        /// </summary>
        private static void ProcessFile(String displayName, String fileName)
        {
            NativeDefinitions.IMediaObject effect = BindMediaObject(displayName);
            NativeDefinitions.IMediaObjectTypes types = effect as NativeDefinitions.IMediaObjectTypes;
            Int32 inputStreams, outputStreams;
            Int32 hr = types.GetStreamCount(out inputStreams, out outputStreams);
            NativeDefinitions.DmoMediaType outputType = new NativeDefinitions.DmoMediaType();
            hr = types.GetOutputType(0, 0, outputType);
            NativeDefinitions.DmoMediaType currentType;
            hr = types.GetOutputCurrentType(0, out currentType);
            hr = types.SetOutputType(0, outputType, NativeDefinitions.DmoSetTypeFlags.None);
            WaveFormat outputWaveFormat = AudioCompressionManager.GetWaveFormat(outputType.FormatPointer);
            NativeDefinitions.DmoMediaType inputType = new NativeDefinitions.DmoMediaType();
            hr = types.GetInputType(0, 0, inputType);
            hr = types.SetInputType(0, inputType, NativeDefinitions.DmoSetTypeFlags.None);
            WaveFormat inputWaveFormat = AudioCompressionManager.GetWaveFormat(inputType.FormatPointer);
            Int32 bufferSize, alignment;
            hr = types.GetOutputSizeInfo(0, out bufferSize, out alignment);
            WaveReader reader = new WaveReader(File.OpenRead(fileName));
            IntPtr sourceFormat = reader.ReadFormat();
            // The output file's format comes from the effect's input type bytes, not from the
            // format read from the source file.
            WaveWriter writer = new WaveWriter(File.Create(fileName + StringTable.Text3()), AudioCompressionManager.FormatBytes(inputType.FormatPointer));
            Int32 position = 0;
            // position counts bytes into the data and moves up by chunkSize on each step, whatever
            // the length of the read.
            Int32 chunkSize = 4000;
            try
            {
                while (true)
                {
                    Byte[] data = reader.ReadDataInBytes(position, chunkSize);
                    position += chunkSize;
                    // A zero-length read is the only exit of the loop.
                    if (data.Length == 0)
                        break;
                    MediaBuffer inputBuffer = new MediaBuffer(data.Length);
                    inputBuffer.LoadData(data, data.Length);
                    hr = types.ProcessInput(0, inputBuffer, NativeDefinitions.DmoInputFlags.None, 0L, 0L);
                    NativeDefinitions.DmoOutputDataBuffer outputBuffer = new NativeDefinitions.DmoOutputDataBuffer();
                    outputBuffer.Status = NativeDefinitions.DmoInputDataFlags.None;
                    // The output buffer's capacity equals the chunk's length, and the bytes
                    // written per step are sized by outputData.Length after ProcessOutput.
                    MediaBuffer outputData = new MediaBuffer(data.Length);
                    outputBuffer.Buffer = outputData;
                    Int32 status;
                    hr = types.ProcessOutput(0, 1, new NativeDefinitions.DmoOutputDataBuffer[] { outputBuffer }, out status);
                    Byte[] result = new Byte[outputData.Length];
                    outputData.RetrieveData(result, 0);
                    writer.WriteData(result);
                }
            }
            finally
            {
                reader.Close();
                writer.Close();
            }
            Marshal.ReleaseComObject(effect);
        }

        /// <summary>
        /// Follows the steps of ProcessFile, but before setting the output type it replaces the
        /// type's format block with a hand-built WaveFormatEx held in 150 bytes of global memory.
        /// That memory is freed only after both files are closed.
        /// </summary>
        private static void ProcessFileWithCustomFormat(String displayName, String fileName)
        {
            NativeDefinitions.IMediaObject effect = BindMediaObject(displayName);
            NativeDefinitions.IMediaObjectTypes types = effect as NativeDefinitions.IMediaObjectTypes;
            Int32 inputStreams, outputStreams;
            Int32 hr = types.GetStreamCount(out inputStreams, out outputStreams);
            NativeDefinitions.DmoMediaType outputType = new NativeDefinitions.DmoMediaType();
            hr = types.GetOutputType(0, 0, outputType);
            NativeDefinitions.DmoMediaType currentType;
            hr = types.GetOutputCurrentType(0, out currentType);
            // The format type GUID comes from the string table through CustomFormatTypeGuid and
            // replaces the one the effect offered.
            outputType.FormatType = CustomFormatTypeGuid;
            NativeDefinitions.WaveFormatEx customFormat = new NativeDefinitions.WaveFormatEx();
            customFormat.AvgBytesPerSec = 500;
            customFormat.BlockAlign = 150;
            customFormat.Channels = 1;
            customFormat.SamplesPerSec = 8000;
            customFormat.BitsPerSample = 16;
            customFormat.FormatTag = 10;
            customFormat.ExtraSize = 46;
            // FormatSize and the allocation below are both 150 bytes, so the size the type claims
            // matches the block it points to.
            outputType.SampleSize = 64;
            outputType.FixedSizeSamples = 1;
            outputType.FormatSize = 150;
            IntPtr formatPointer = Marshal.AllocHGlobal(150);
            // The format structure is copied into unmanaged memory; false means no old content
            // exists there to release.
            Marshal.StructureToPtr(customFormat, formatPointer, false);
            // The type now points at memory owned by this method rather than at the block the
            // effect filled in.
            outputType.FormatPointer = formatPointer;
            hr = types.SetOutputType(0, outputType, NativeDefinitions.DmoSetTypeFlags.None);
            WaveFormat outputWaveFormat = AudioCompressionManager.GetWaveFormat(outputType.FormatPointer);
            NativeDefinitions.DmoMediaType inputType = new NativeDefinitions.DmoMediaType();
            hr = types.GetInputType(0, 0, inputType);
            hr = types.SetInputType(0, inputType, NativeDefinitions.DmoSetTypeFlags.None);
            WaveFormat inputWaveFormat = AudioCompressionManager.GetWaveFormat(inputType.FormatPointer);
            Int32 bufferSize, alignment;
            hr = types.GetOutputSizeInfo(0, out bufferSize, out alignment);
            WaveReader reader = new WaveReader(File.OpenRead(fileName));
            IntPtr sourceFormat = reader.ReadFormat();
            WaveWriter writer = new WaveWriter(File.Create(fileName + StringTable.Text3()), AudioCompressionManager.FormatBytes(inputType.FormatPointer));
            Int32 position = 0;
            Int32 chunkSize = 4000;
            try
            {
                while (true)
                {
                    Byte[] data = reader.ReadDataInBytes(position, chunkSize);
                    position += chunkSize;
                    if (data.Length == 0)
                        break;
                    MediaBuffer inputBuffer = new MediaBuffer(data.Length);
                    inputBuffer.LoadData(data, data.Length);
                    hr = types.ProcessInput(0, inputBuffer, NativeDefinitions.DmoInputFlags.None, 0L, 0L);
                    NativeDefinitions.DmoOutputDataBuffer outputBuffer = new NativeDefinitions.DmoOutputDataBuffer();
                    outputBuffer.Status = NativeDefinitions.DmoInputDataFlags.None;
                    MediaBuffer outputData = new MediaBuffer(data.Length);
                    outputBuffer.Buffer = outputData;
                    Int32 status;
                    hr = types.ProcessOutput(0, 1, new NativeDefinitions.DmoOutputDataBuffer[] { outputBuffer }, out status);
                    Byte[] result = new Byte[outputData.Length];
                    outputData.RetrieveData(result, 0);
                    writer.WriteData(result);
                }
            }
            finally
            {
                reader.Close();
                writer.Close();
            }
            // The format block stays allocated across the whole loop, because the output type set
            // on the effect points to it.
            Marshal.FreeHGlobal(formatPointer);
            Marshal.ReleaseComObject(effect);
        }

        /// <summary>
        /// Each read parses the string-table text again; the Guid constructor throws if that text
        /// is not a GUID.
        /// </summary>
        private static System.Guid AdditionalGuid
        {
            get { return new System.Guid(StringTable.Text186()); }
        }

        /// <summary>
        /// Runs the same steps as the display-name overload, with the display name taken from the
        /// pair's Value().
        /// </summary>
        private static void ProcessFile(NamePair effectInfo, String fileName)
        {
            NativeDefinitions.IMediaObject effect = BindMediaObject(effectInfo.Value());
            NativeDefinitions.IMediaObjectTypes types = effect as NativeDefinitions.IMediaObjectTypes;
            Int32 inputStreams, outputStreams;
            Int32 hr = types.GetStreamCount(out inputStreams, out outputStreams);
            NativeDefinitions.DmoMediaType outputType = new NativeDefinitions.DmoMediaType();
            hr = types.GetOutputType(0, 0, outputType);
            NativeDefinitions.DmoMediaType currentType;
            hr = types.GetOutputCurrentType(0, out currentType);
            hr = types.SetOutputType(0, outputType, NativeDefinitions.DmoSetTypeFlags.None);
            WaveFormat outputWaveFormat = AudioCompressionManager.GetWaveFormat(outputType.FormatPointer);
            NativeDefinitions.DmoMediaType inputType = new NativeDefinitions.DmoMediaType();
            hr = types.GetInputType(0, 0, inputType);
            hr = types.SetInputType(0, inputType, NativeDefinitions.DmoSetTypeFlags.None);
            WaveFormat inputWaveFormat = AudioCompressionManager.GetWaveFormat(inputType.FormatPointer);
            Int32 bufferSize, alignment;
            hr = types.GetOutputSizeInfo(0, out bufferSize, out alignment);
            WaveReader reader = new WaveReader(File.OpenRead(fileName));
            IntPtr sourceFormat = reader.ReadFormat();
            WaveWriter writer = new WaveWriter(File.Create(fileName + StringTable.Text3()), AudioCompressionManager.FormatBytes(inputType.FormatPointer));
            Int32 position = 0;
            Int32 chunkSize = 4000;
            try
            {
                while (true)
                {
                    Byte[] data = reader.ReadDataInBytes(position, chunkSize);
                    position += chunkSize;
                    if (data.Length == 0)
                        break;
                    MediaBuffer inputBuffer = new MediaBuffer(data.Length);
                    inputBuffer.LoadData(data, data.Length);
                    hr = types.ProcessInput(0, inputBuffer, NativeDefinitions.DmoInputFlags.None, 0L, 0L);
                    NativeDefinitions.DmoOutputDataBuffer outputBuffer = new NativeDefinitions.DmoOutputDataBuffer();
                    outputBuffer.Status = NativeDefinitions.DmoInputDataFlags.None;
                    MediaBuffer outputData = new MediaBuffer(data.Length);
                    outputBuffer.Buffer = outputData;
                    Int32 status;
                    hr = types.ProcessOutput(0, 1, new NativeDefinitions.DmoOutputDataBuffer[] { outputBuffer }, out status);
                    Byte[] result = new Byte[outputData.Length];
                    outputData.RetrieveData(result, 0);
                    writer.WriteData(result);
                }
            }
            finally
            {
                reader.Close();
                writer.Close();
            }
            Marshal.ReleaseComObject(effect);
        }

        /// <summary>
        /// These GUIDs are parsed once, when the type is first initialized. A text that is not a
        /// GUID there makes that first use of the class fail.
        /// </summary>
        private static readonly System.Guid FirstEffectGuid = new Guid(StringTable.Text187());
        private static readonly System.Guid SecondEffectGuid = new Guid(StringTable.Text188());
        private static readonly System.Guid ThirdEffectGuid = new Guid(StringTable.Text189());
        /// <summary>
        /// Used as the FormatType of the output type in ProcessFileWithCustomFormat.
        /// </summary>
        private static readonly System.Guid CustomFormatTypeGuid = new Guid(StringTable.Text190());

        /// <summary>
        /// The moniker display name the constructor bound this effect from.
        /// </summary>
        private string displayName;
        /// <summary>
        /// The COM effect bound in the constructor; Params, the processing methods and the property
        /// pages all reach it through casts to other interfaces.
        /// </summary>
        private NativeDefinitions.IMediaObject mediaObject;
        /// <summary>
        /// Set by ApplyOutputType to the format pointer of the output type it chose.
        /// </summary>
        private IntPtr outputFormat;
        /// <summary>
        /// Set by ApplyInputType to the format pointer of the input type it chose.
        /// </summary>
        private IntPtr inputFormat;
    }
}
