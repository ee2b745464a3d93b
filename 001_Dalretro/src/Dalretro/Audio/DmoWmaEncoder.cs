using System;
using Dalretro.Audio;
using System.Collections.Generic;

namespace Dalretro.Audio
{
	class DmoWmaEncoder: DmoConvert 
	{

		private IAudioReader _ar;
		private  WinApi.IMediaObject _mo;
		private DsMediaType _outputMediaType;

		public DmoWmaEncoder(IAudioReader ar) 
		{
			// The reader is kept for the conversion run and supplies both the input format and the
			// audio data.
			_ar = ar;

			string DmoId = 
				"@device:dmo:{70F598E9-F4AB-495A-99E2-A7C4D3D89ABF}"+
				"{33D9A761-90C8-11D0-BD43-00A0C911CE86}"; //WMAudio Encoder DMO

			//Инициализация
			_mo = Init(DmoId, _ar);
			// The output type chosen by Init is cached here; the property getter queries the
			// object again instead.
			_outputMediaType = GetOutputMediaType(_mo);
		}

		private static DsMediaType GetOutputMediaType(WinApi.IMediaObject mo)
		{
			//Получаем  выходной формат
			WinApi.AMMediaType mt = new WinApi.AMMediaType();
			mo.GetOutputType(0, 0, mt);
			return new DsMediaType(mt);
		}

		public DsMediaType OutputMediaType 
		{
			get 
			{
				return GetOutputMediaType(_mo);
			}

			set
			{
				SetOutputMediaType(value);
			}
		}

		/// <summary>
		/// The old output type is cleared before the new one is set.
		/// </summary>
		private void SetOutputMediaType(DsMediaType value)
		{
			//Освободить ресурсы
			_mo.SetOutputType(0, null, WinApi.DMOSetType.Clear);

			//Установить новый тип выхода
			_mo.SetOutputType(0, value.MediaType, WinApi.DMOSetType.None);

			_outputMediaType = value;
		}

		//
		//Init
		//
		private static WinApi.IMediaObject Init(String DmoId, IAudioReader wr)
		{
			//Создание
			WinApi.IMediaObject mo = 
				DmoConvert.CreateFilter(DmoId) 		as WinApi.IMediaObject;

			#region Область кода, которую можно считать бесполезной в данной программе
			//Получение входного числа
			int input;
			int output;
			// Stream counts, default input type and input info are read but only inputType is
			// reused below as the template.
			mo.GetStreamCount(out input, out output);

			//Получание входного формата
			WinApi.AMMediaType inputType = new WinApi.AMMediaType();
			mo.GetInputType(0, 0, inputType);

			//Получить информацию о входовом потоке
			WinApi.DMOInputStreamInfo moInputInfo; 
			mo.GetInputStreamInfo(0, out moInputInfo);
			#endregion

			//Присоединяем вход
			IntPtr waveFormatInputPtr = wr.ReadFormat();
			inputType.majortype = DmoConvert.Audio;
			inputType.subtype = DmoConvert.PCM;
			inputType.formattype = DmoConvert.WaveEx;
			inputType.pbFormat = waveFormatInputPtr;
			// Format size given as 50 bytes, the 18-byte extended header plus 32 more.
			inputType.cbFormat = 50;   //18 + 32

			// The input type must be set before the output type is chosen, since the offered
			// output types depend on it.
			mo.SetInputType(0, inputType, WinApi.DMOSetType.None);

			//Получить информацию о входовом формате DMO
			int minInSize, maxInLookahead, alignInSize;
			mo.GetInputSizeInfo(0, out minInSize, out maxInLookahead,
				out alignInSize);

			//Присоединяем выход
			WinApi.AMMediaType outputType = new WinApi.AMMediaType();
			mo.GetOutputType(0, 0, outputType);
			// Takes the first offered output type as the default.
			mo.SetOutputType(0, outputType, WinApi.DMOSetType.None);

			// Streaming resources are allocated once here and freed only at the end of Convert.
			mo.AllocateStreamingResources();
						
			//Получить информацию о выходовом формате DMO
			int minOutSize, alignOutSize;
			mo.GetOutputSizeInfo(0, out minOutSize, out alignOutSize);

			return mo;
		}//Init
		//
		//GetSupportedOutput
		public List<DsMediaType> GetSupportedOutputFormats()
		{
			return DmoConvert.GetSupportedOutputFormats(_mo);
		}

		public void Convert(WaveWriter ww)
		{
				Convert(_ar, ww, _mo);
		}

		//
		//Convert from wav to wma
		//
		private static void Convert( IAudioReader wr,  WaveWriter ww, WinApi.IMediaObject mo)
		{
			//Input type
			WinApi.AMMediaType inputType = new WinApi.AMMediaType();
			mo.GetInputType(0, 0, inputType);

			WaveFormat waveFormatInput = AudioCompressionManager.GetWaveFormat(inputType.pbFormat);

			//Output type
			WinApi.AMMediaType outputType = new WinApi.AMMediaType();
			mo.GetOutputType(0,0,outputType);
			WaveFormat waveFormatOutput =AudioCompressionManager.GetWaveFormat(outputType.pbFormat);

			// Each read is sized so the encoder gets about one output block of input.
			int sizeRead = OutputToInputSize(waveFormatInput, 
				waveFormatOutput, waveFormatOutput.nBlockAlign );
			
			int bytesRead=0, noHds=0, noHdsError=0;
			for(;;) 
			{
				//Get PCM chunk to be processed
				byte[] data = wr.ReadDataInBytes(bytesRead, sizeRead);
				// The position advances by the requested size even when fewer bytes came back.
				bytesRead += sizeRead;

				//If nothing more to read then exit
				if (data.Length <= 0) 
				{
					// At the end of input, empty buffers of sizeRead bytes keep feeding the
					// encoder; the loop stops once more than one such feed beyond the failed-input
					// count has been made.
					if(noHds > noHdsError + 1) 
						break;
				
					data = new byte[sizeRead];
					noHds++;
				}
					
				WinApi.DMOInputStatusFlags isFlags;
				mo.GetInputStatus(0, out isFlags);

				// Buffers are twenty times the chunk size so one call's input or output fits in a
				// single buffer.
				MediaBuffer inputBuffer = new MediaBuffer(data.Length * 20);	//give extra room
				inputBuffer.LoadData(data, data.Length);

				//Process the input buffer for the MediaObject
				int hr = mo.ProcessInput(0,inputBuffer, WinApi.DMOInputDataBuffer.None,0,0);
				//Check result
				if (hr != 0) 		
				{
					// A rejected input is counted and offered again on the next pass, once the
					// output the encoder holds is pulled below; the count also delays the
					// end-of-input exit above.
					noHdsError++;
					bytesRead -= sizeRead;
				}

				int done = 0;
				WinApi.DMOOutputDataBuffer outputBuffer = new WinApi.DMOOutputDataBuffer();
				outputBuffer.dwStatus = WinApi.DMOOutputDataBufferFlags.None;

				MediaBuffer outputMediaBuffer = new MediaBuffer(data.Length * 20);  //give extra room						
				outputBuffer.pBuffer = outputMediaBuffer;

				//Get the output for the object
				mo.ProcessOutput(WinApi.DMOProcessOutput.None, 1, new WinApi.DMOOutputDataBuffer[] { outputBuffer }, out done);

				//If no output then continue
				if (outputMediaBuffer.Length == 0)
					continue;

				//Read output
				byte[] outData = new byte[outputMediaBuffer.Length];
				outputMediaBuffer.RetrieveData(outData,0);
								
				//Write data to file
				ww.WriteData(outData);
			}//for

			// Frees the resources allocated in Init, so this object cannot convert again without
			// allocating them anew.
			mo.FreeStreamingResources();					
	
		}//Convert


		public void Close()
		{
		}
	}
}
