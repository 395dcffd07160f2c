/*
 * Wraps a COM storage operation object to report card status and to list its volumes as name and
 * number pairs. Dispose releases the COM object and clears the field, so the properties cannot be
 * used afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using olydvmgr;

namespace Solridex.InSync.Devices.Olympus.Model
{
	internal class StorageOperationModel : IDisposable
	{
		private IOLDMStorageOperation storageOperation;
		
		public StorageOperationModel(IOLDMStorageOperation storageOperation)
		{
			this.storageOperation = storageOperation;
		}
		
		public void Dispose()
		{
			if (this.storageOperation != null)
			{
				Marshal.ReleaseComObject(this.storageOperation);
				this.storageOperation = null;
			}
		}

		public bool IsCardInserted
		{
			// Bit 0 of CardStatus marks an inserted card and bit 1 marks write protection, so a
			// status of 3 reports both.
			get { return (this.storageOperation.CardStatus & 1u) != 0; }
		}

		public bool IsCardWriteProtected
		{
			get { return (this.storageOperation.CardStatus & 2u) != 0; }
		}

		public IEnumerable<StorageOperationVolumeModel> Volumes
		{
			get
			{
				// Volumes are numbered from 1 up to and including NumOfMaxVolume, and the COM
				// calls run lazily each time the sequence is enumerated.
				var volumeCount = this.storageOperation.NumOfMaxVolume;

				for (uint index = 1; index <= volumeCount; index++)
				{
					yield return new StorageOperationVolumeModel(this.storageOperation[index], index);
				}
			}
		}
	}

	internal class StorageOperationVolumeModel
	{
		public string VolumeName { get; set; }
		public uint VolumeNumber { get; set; }

		public StorageOperationVolumeModel(string volumeName, uint volumeNumber)
		{
			this.VolumeName = volumeName;
			this.VolumeNumber = volumeNumber;
		}
	}
}
