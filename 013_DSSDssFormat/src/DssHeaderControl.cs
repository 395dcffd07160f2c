using System;

namespace DSS.DssFormat
{
	/// <summary>
	/// The header of one audio file, read through DSSFormat.dll. DssHeaderInitialize must have
	/// succeeded before GetHeaderControl is called, and DssHeaderFinalize ends the use of the
	/// library.
	/// </summary>
	public sealed class DssHeaderControl : IDisposable
	{
		private IntPtr header;
		private DssHeaderInfo headerInfo;
		private DssOptionalInfo optionalInfo;

		private DssHeaderControl(IntPtr header)
		{
			this.header = header;
		}

		/// <summary>
		/// Like DssCrypt, a failing call, including a missing DLL, is reported as ErrorFail.
		/// </summary>
		public static DssHeaderResult DssHeaderInitialize()
		{
			DssHeaderResult dssres = DssHeaderResult.ErrorFail;

			try
			{
				dssres = DssFormatWrapper.DssHeaderInitialize();
			}

			catch
			{
			}

			return dssres;
		}

		public static DssHeaderResult DssHeaderFinalize()
		{
			DssHeaderResult dssres = DssHeaderResult.ErrorFail;

			try
			{
				dssres = DssFormatWrapper.DssHeaderFinalize();
			}

			catch
			{
			}

			return dssres;
		}

		/// <summary>
		/// Opens the file's header and reads its fields; throws InvalidOperationException when the
		/// library cannot.
		/// </summary>
		public static DssHeaderControl GetHeaderControl(string filePath)
		{
			IntPtr header;
			Check(DssFormatWrapper.DssOpenHeaderW(filePath, out header), filePath);

			DssHeaderControl headerControl = new DssHeaderControl(header);

			try
			{
				Check(DssFormatWrapper.DssGetHeaderInfoW(header, out headerControl.headerInfo), filePath);
				Check(DssFormatWrapper.DssGetOptionalInfoW(header, out headerControl.optionalInfo), filePath);
			}
			catch
			{
				headerControl.Dispose();
				throw;
			}

			return headerControl;
		}

		private static void Check(DssHeaderResult dssres, string filePath)
		{
			if (dssres != DssHeaderResult.DSS_Normal)
			{
				throw new InvalidOperationException(string.Format("Cannot read the DSS header of {0}: {1}", filePath, dssres));
			}
		}

		public void GetHeaderInfo(out DssHeaderInfo headerInfo)
		{
			headerInfo = this.headerInfo;
		}

		public void GetOptionalHeaderInfo(out DssOptionalInfo optionalInfo)
		{
			optionalInfo = this.optionalInfo;
		}

		public DssPriorityStatus PriorityStatus
		{
			get { return headerInfo.Priority; }
		}

		public string Notes
		{
			get { return optionalInfo.Notes; }
		}

		public string WorkTypeID
		{
			get { return headerInfo.WorkTypeID; }
		}

		public string AuthorID
		{
			get { return headerInfo.AuthorID; }
		}

		/// <summary>
		/// Local time; DateTime.MinValue when the header has no recording start.
		/// </summary>
		public DateTime RecStartDateTime
		{
			get { return headerInfo.RecStartTime == 0 ? DateTime.MinValue : DateTime.FromFileTime(headerInfo.RecStartTime); }
		}

		public void Dispose()
		{
			if (header != IntPtr.Zero)
			{
				DssFormatWrapper.DssCloseHeader(header);
				header = IntPtr.Zero;
			}
		}
	}
}
