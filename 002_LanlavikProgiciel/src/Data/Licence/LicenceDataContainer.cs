/*
 * Reads and writes the binary licence format. A licence is a header block holding a version number
 * and placeholder positions, then an immutable block that is signed with the registered private
 * signing key and encrypted with the first registered crypting key, then a mutable block that is
 * only encrypted. Reading copies the input into a memory stream and passes it to LicenceReader
 * with the registered public signing keys and crypting keys, turning any failure into
 * LicenceFormatException. Updating keeps the stored immutable bytes and rewrites only the mutable
 * block, starting at the computed dynamic data position.
 */
namespace Lanlavik.Progiciel.Data.Licence
{
	using System;
	using System.IO;
	using Lanlavik.Data;
	using Lanlavik.Data.Internal;
	using Lanlavik.Diagnostics;
	using Lanlavik.Data.IO;
	using Lanlavik.Progiciel.Data.Licence.InternalProtection;
	using Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock;
	using Lanlavik.IO;

	internal class LicenceDataContainer : DisposableBase
	{
		/// <summary>
		/// Reference position passed when the immutable block is created; GetDynamicDataPosition
		/// reads the Int32 four bytes past it.
		/// </summary>
		private const int FixedDataRefPos = 16;

		/// <summary>
		/// Reference position passed when the mutable block is created.
		/// </summary>
		private const int DynamicDataRefPos = 24;

		/// <summary>
		/// Read at each construction, so changing it affects only containers created afterwards;
		/// true selects LicenceDataContainerImpl.
		/// </summary>
		static internal bool EnableFullWrite = false;

		/// <summary>
		/// Format version written first in the header and handed to LicenceReader when reading.
		/// </summary>
		private readonly int VersionNumber = 1;

		private readonly LicenceDataContainerImplBase _licenceDataContainer = null;

		private Stream _licenceStream = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenceDataContainer" /> class.
		/// </summary>
		/// <param name="licenceStream">The licence stream.</param>
		internal LicenceDataContainer(Stream licenceStream)
		{
			_licenceDataContainer = GetDataContainerImplementation();
			_licenceStream = licenceStream;
			LoadLicenceData();
		}

		private LicenceDataContainerImplBase GetDataContainerImplementation()
		{
			if (EnableFullWrite)
				return new LicenceDataContainerImpl();
			return new LicenceDataContainerImplBase();
		}

		private void LoadLicenceData()
		{
		}

		public Stream Licence { get { return _licenceStream; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenceDataContainer"/> class.
		/// </summary>
		internal LicenceDataContainer()
		{
			// A container built this way starts with an empty memory stream, which Write replaces
			// with the writer's stream.
			_licenceStream = new MemoryStream();
			_licenceDataContainer = GetDataContainerImplementation();
		}

		/// <summary>
		/// Writes the specified licence.
		/// </summary>
		/// <param name="licence">The licence.</param>
		internal void Write(InstalledLicence licence, BinaryBlockWriter licenceWriter)
		{
		}

		internal void Write(InstalledLicence licence)
		{
			LicenceWriter licenceWriter = new LicenceWriter();

			// The header carries the version and two Int32.MaxValue placeholders for block
			// positions.
			using (BinaryBlock block = new BinaryBlock(licenceWriter, BinaryBlockKind.Header))
			{
				block.Write(VersionNumber);
				block.Write(Int32.MaxValue); // Position for the mutable Data
				block.Write(Int32.MaxValue); // Position for the used volumes data
			}
			using (BinaryBlock immutableDataBlock = new BinaryBlock(licenceWriter, BinaryBlockKind.ImmutableData, FixedDataRefPos))
			{
				// Writing needs the private signing key; without one, an exception is thrown
				// before any immutable content is written.
				if (KeysStore<PurchasedLicence>.SigningPrivateKey == null)
				{
					throw new Exception("Ecriture de la licence impossible !");
				}

				// Uses the first registered crypting key; with none registered, the Collection
				// indexer throws ArgumentOutOfRangeException. The signed block is nested inside
				// this encrypted one.
				using (BinaryBlock cryptedBlock = new CryptedBinaryBlock(immutableDataBlock, KeysStore<PurchasedLicence>.CryptingKeys[0].GetKey()))
				{
					using (BinaryBlock signedBlock = new SignedBinaryBlock(cryptedBlock, KeysStore<PurchasedLicence>.SigningPrivateKey))
					{
						using (BinaryBlock licenceInformationBlock = new BinaryBlock(signedBlock, BinaryBlockKind.LicenceInformations))
						{
							// The order of these writes is the stored layout of the licence
							// information block.
							licenceInformationBlock.Write(licence.ClientId);
							licenceInformationBlock.Write(licence.ApplicationName);
							// The client kind enum is stored as its Int32 value.
							licenceInformationBlock.Write(Convert.ToInt32(licence.ClientKind, System.Globalization.CultureInfo.InvariantCulture));
							licenceInformationBlock.Write(licence.ExpirationDate);
							licenceInformationBlock.Write(licence.ActivationRequired);
							licenceInformationBlock.Write(licence.ProviderClientId);
							licenceInformationBlock.Write(licence.IsInternalLicence);
							licenceInformationBlock.Write(licence.LicenceId);
							licenceInformationBlock.Write(licence.IsDemo);
							licenceInformationBlock.Write(licence.Country);
							// Domain must be set; a null Domain throws here.
							using (BinaryBlock domainDescBlock = new BinaryBlock(licenceInformationBlock, BinaryBlockKind.DomainDescription))
							{
								domainDescBlock.Write(licence.Domain.Id);
								domainDescBlock.Write(licence.Domain.Name);
							}
							licenceInformationBlock.Write(licence.IsSecondaryLicence);
							licenceInformationBlock.Write(licence.Language);
							licenceInformationBlock.Write(licence.Product);
							// Each activity gets its own Activity sub-block holding only its code.
							using (BinaryBlock activitiesBlock = new BinaryBlock(licenceInformationBlock, BinaryBlockKind.Activities))
							{
								foreach (var activity in licence.Activities)
								{
									using (BinaryBlock modulesBlock = new BinaryBlock(activitiesBlock, BinaryBlockKind.Activity))
									{
										modulesBlock.Write(activity.Code);
									}
								}
							}
						}

						// write modules
						using (BinaryBlock modulesBlock = new BinaryBlock(signedBlock, BinaryBlockKind.Modules))
						{
							// Modules likewise store only their code, one Module sub-block each.
							foreach (var module in licence.Modules)
							{
								using (BinaryBlock moduleBlock = new BinaryBlock(modulesBlock, BinaryBlockKind.Module))
								{
									moduleBlock.Write(module.Code);
								}
							}
						}
                        // write volumes
                        if (licence.Volumes != null && licence.Volumes.Count > 0)
                        {
                            // Reached only when there is at least one volume; with none, no
                            // Volumes block is written at all.
                            using (BinaryBlock VolumesBlock = new BinaryBlock(signedBlock, BinaryBlockKind.Volumes))
                            {
                                foreach (var Volume in licence.Volumes)
                                {
                                    using (BinaryBlock volumeBlock = new BinaryBlock(VolumesBlock, BinaryBlockKind.Volume))
                                    {
                                        volumeBlock.Write(Volume.Code);
                                        // A value of -1 is stored as is, and HasPayAsYouGoVolumes
                                        // reads it as pay-as-you-go.
                                        volumeBlock.Write(Volume.Value);
                                        // The activity sub-block is added only when the volume has
                                        // an activity with a non-empty code.
                                        if (Volume.Activity != null && !string.IsNullOrEmpty(Volume.Activity.Code))
                                        {
                                            using (BinaryBlock volumeActivityBlock = new BinaryBlock(volumeBlock, BinaryBlockKind.Activity))
                                            {
                                                volumeActivityBlock.Write(Volume.Activity.Code);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
				}
			}
			// The mutable data follows the immutable block in the same writer.
			WriteMutableData(licence, licenceWriter);

			// The container's stream now refers to the written licence, which WriteLicenceToStream
			// copies out.
			_licenceStream = licenceWriter.LicenceStream;
		}

		/// <summary>
		/// Treats an activation as unset when it is null, or when it has no application and an
		/// all-zero machine id.
		/// </summary>
		private bool LastActivationSet(Activation lastActivation)
		{
			if (lastActivation == null)
				return false;

			if (lastActivation.Application == null && (lastActivation.MachineId == new Guid("{00000000-0000-0000-0000-000000000000}")))
				return false;

			return true;
		}

		private void WriteMutableData(InstalledLicence licence, LicenceWriter licWriter)
		{
			// Unlike the immutable part, this block is encrypted but not signed, so it can be
			// rewritten without the private signing key.
			using (BinaryBlock mutableDataBlock = new BinaryBlock(licWriter, BinaryBlockKind.MutableData, DynamicDataRefPos))
			{
				using (BinaryBlock cryptedMutableDataBlock = new CryptedBinaryBlock(mutableDataBlock, KeysStore<PurchasedLicence>.CryptingKeys[0].GetKey()))
				{
					if (LastActivationSet(licence.LastActivation))
					{
						// Written only for a set activation. ToString(3) throws ArgumentException
						// for a Version with fewer than three components.
						using (BinaryBlock lastActivationBlock = new BinaryBlock(cryptedMutableDataBlock, BinaryBlockKind.Activation))
						{
							lastActivationBlock.Write(licence.LastActivation.Application);
							lastActivationBlock.Write(licence.LastActivation.Date);
							lastActivationBlock.Write(licence.LastActivation.Version.ToString(3));
							lastActivationBlock.Write(licence.LastActivation.MaxAuthorizedVersion.ToString(3));
							lastActivationBlock.Write(licence.LastActivation.MachineId.ToByteArray());
						}
					}

					// The locking, terms-of-use, activation expiration and periodic reporting
					// blocks are written every time, even when their values are null or false.
					using (BinaryBlock lockingDataBlock = new BinaryBlock(cryptedMutableDataBlock, BinaryBlockKind.LockingData))
					{
						lockingDataBlock.Write(licence.LockingDate);
						lockingDataBlock.Write(licence.LockingReason);
					}

					using (BinaryBlock savDataBlock = new BinaryBlock(cryptedMutableDataBlock, BinaryBlockKind.TermsOfUse))
					{
						savDataBlock.Write(licence.AcceptedTermsOfUse);
					}

					using (BinaryBlock lastActivationBlock = new BinaryBlock(cryptedMutableDataBlock, BinaryBlockKind.ActivationExpirationInformation))
					{
						lastActivationBlock.Write(licence.ActivationExpirationDate);
					}

					using (BinaryBlock lastActivationBlock = new BinaryBlock(cryptedMutableDataBlock, BinaryBlockKind.PeriodicVolumesReporting))
					{
						lastActivationBlock.Write(licence.PeriodicVolumesReportingExpirationDate);
					}
				}
			}
		}

		/// <summary>
		/// Wraps GetInstalledLicenceFromStream in a BusinessResult. An empty stream gives an
		/// EmptyLicenceStream violation, and a null licence gives an InvalidLicenceStream
		/// violation. Format errors still throw LicenceFormatException.
		/// </summary>
		internal static Lanlavik.Data.BusinessResult<InstalledLicence> GetInstalledLicenceFromStreamReturnsBr(Stream licenceStream)
		{
			Requires.NotNull(licenceStream, "licenceStream");
			BusinessResult<InstalledLicence> result = new BusinessResult<InstalledLicence>();
			if (!(licenceStream.Length > 0))
			{
				result.Violations.Add(FrameworkBusinessErrorKinds.ProtectionRef.EmptyLicenceStream, BusinessViolationLevel.Error, ResourceTypes.Framework, "Licence.Licence.EmptyLicenceStream");
				return result;
			}
			// Rewinds so the copy made by GetInstalledLicenceFromStream takes the whole stream.
			licenceStream.Seek(0, SeekOrigin.Begin);

			InstalledLicence installedLicence = GetInstalledLicenceFromStream(licenceStream);
			result.Value = installedLicence;
			if (installedLicence == null)
			{
				result.Violations.Add(FrameworkBusinessErrorKinds.ProtectionRef.InvalidLicenceStream, BusinessViolationLevel.Error, ResourceTypes.Framework, "Licence.Licence.InvalidLicenceStream");
			}
			return result;
		}

		/// <summary>
		/// Copies the input into a memory stream and reads it. Returns null when the copy is empty
		/// and throws LicenceFormatException on bad content.
		/// </summary>
		internal static InstalledLicence GetInstalledLicenceFromStream(Stream licenceStream)
		{
			Stream tempStream = new MemoryStream();
			StreamHelper.CopyStream(licenceStream, tempStream);
			var licenceDataContainer = new LicenceDataContainer(tempStream);

			return licenceDataContainer.Read();
		}

		/// <summary>
		/// Reads a licence and copies its fields into a new ProviderInstalledLicence. Volumes,
		/// locking reason, terms-of-use flag, periodic reporting date and the internal-licence flag
		/// are not copied, so they keep their defaults.
		/// </summary>
		internal static ProviderInstalledLicence GetProviderInstalledLicenceFromStream(Stream licenceStream)
		{
			InstalledLicence providerInstalledLicence = GetInstalledLicenceFromStream(licenceStream);
			ProviderInstalledLicence providerInstalledLicence2 = new ProviderInstalledLicence();
			providerInstalledLicence2.ActivationExpirationDate = providerInstalledLicence.ActivationExpirationDate;
			providerInstalledLicence2.ApplicationName = providerInstalledLicence.ApplicationName;
			providerInstalledLicence2.ClientId = providerInstalledLicence.ClientId;
			providerInstalledLicence2.ClientKind = providerInstalledLicence.ClientKind;
			// A new DomainDescription is created, so the provider licence does not share the
			// source's domain object.
			providerInstalledLicence2.Domain = new Lanlavik.Progiciel.Data.Domain.DomainDescription();
			providerInstalledLicence2.Domain.Id = providerInstalledLicence.Domain.Id;
			providerInstalledLicence2.Domain.Name = providerInstalledLicence.Domain.Name;
			providerInstalledLicence2.ExpirationDate = providerInstalledLicence.ExpirationDate;
			providerInstalledLicence2.ActivationRequired = providerInstalledLicence.ActivationRequired;
			providerInstalledLicence2.ProviderClientId = providerInstalledLicence.ProviderClientId;
			providerInstalledLicence2.LicenceId = providerInstalledLicence.LicenceId;
			providerInstalledLicence2.IsDemo = providerInstalledLicence.IsDemo;
			providerInstalledLicence2.Country = providerInstalledLicence.Country;
			providerInstalledLicence2.LastActivation = providerInstalledLicence.LastActivation;
			providerInstalledLicence2.LockingDate = providerInstalledLicence.LockingDate;
			providerInstalledLicence2.MaxAuthorizedVersion = providerInstalledLicence.MaxAuthorizedVersion;
			providerInstalledLicence2.IsSecondaryLicence = providerInstalledLicence.IsSecondaryLicence;
			providerInstalledLicence2.Language = providerInstalledLicence.Language;
			providerInstalledLicence2.Product = providerInstalledLicence.Product;
			// Activity and module objects are added to the new collections as the same instances.
			foreach (Activity activity in providerInstalledLicence.Activities)
			{
				providerInstalledLicence2.Activities.Add(activity);
			}
			foreach (Module module in providerInstalledLicence.Modules)
			{
				providerInstalledLicence2.Modules.Add(module);
			}
			return providerInstalledLicence2;
		}

		/// <summary>
		/// Serialises a full licence into a new container, then copies it from the start into the
		/// given stream.
		/// </summary>
		internal static void WriteLicenceToStream(InstalledLicence licence, Stream stream)
		{
			var licenceDataContainer = new LicenceDataContainer();
			licenceDataContainer.Write(licence);
			licenceDataContainer.Licence.Seek(0, SeekOrigin.Begin);
			StreamHelper.CopyStream(licenceDataContainer.Licence, stream);
		}

		/// <summary>
		/// Builds an updated licence in a new memory stream from a copy of the previous one,
		/// keeping everything before the dynamic data position and rewriting the mutable block from
		/// updatedLicence.
		/// </summary>
		internal static void WriteUpdatedLicenceToStream(Stream previousLicenceStream, InstalledLicence updatedLicence, out Stream updatedLicenceStream)
		{
			updatedLicenceStream = new MemoryStream();
			previousLicenceStream.Seek(0, SeekOrigin.Begin);

			StreamHelper.CopyStream(previousLicenceStream, updatedLicenceStream);

			var licenceDataContainer = new LicenceDataContainer();
			LicenceWriter licenceWriter = new LicenceWriter(updatedLicenceStream);

			// Sets the used-volumes position placeholder in the copy back to Int32.MaxValue.
			updatedLicenceStream.Seek(28, SeekOrigin.Begin);
			licenceWriter.Writer.Write(Int32.MaxValue); // Position for the used volumes data
			// Truncates the copy at the position computed from the previous stream, dropping the
			// old mutable data before it is rewritten.
			updatedLicenceStream.Seek(GetDynamicDataPosition(previousLicenceStream), SeekOrigin.Begin);
			updatedLicenceStream.SetLength(updatedLicenceStream.Position);

			// Only the mutable block is written again; the signed immutable bytes are kept
			// unchanged.
			licenceDataContainer.WriteMutableData(updatedLicence, licenceWriter);

			licenceDataContainer.Licence.Seek(0, SeekOrigin.Begin);
			// Rewinds the output so the caller reads it from the start.
			licenceWriter.LicenceStream.Seek(0, SeekOrigin.Begin);
		}


		/// <summary>
		/// An empty stream yields null. Otherwise LicenceReader reads from the start, using all
		/// registered public signing keys and crypting keys.
		/// </summary>
		internal InstalledLicence Read()
		{
			if (_licenceStream.Length == 0)
				return null;

			_licenceStream.Seek(0, SeekOrigin.Begin);


			var licenceReader = new LicenceReader(_licenceStream, VersionNumber);
			licenceReader.SigningPublicKeys = KeysStore<PurchasedLicence>.SigningPublicKeys;
			licenceReader.CryptingKeys = KeysStore<PurchasedLicence>.CryptingKeys;
			try
			{
				return licenceReader.Read();
			}
			catch (Exception ex)
			{
				// Any reader failure, whatever its type, surfaces as a LicenceFormatException with
				// the original as its inner exception.
				throw new LicenceFormatException(FrameworkResources.Instance.GetString("Licence.Licence.InvalidLicenceFormat"), ex);
			}
		}

		/// <summary>
		/// Like GetInstalledLicenceFromStream, but it also keeps the copied bytes as BinaryLicence
		/// next to the parsed licence; returns null when the input is empty.
		/// </summary>
		internal static PurchasedLicence GetPurchasedLicenceFromStream(Stream licenceStream)
		{
			// Licence maybe can be used with ReadOnly stream mode, so a rewrite of the stream is processed
			Stream tempStream = new MemoryStream();
			StreamHelper.CopyStream(licenceStream, tempStream);
			var licenceDataContainer = new LicenceDataContainer(tempStream);
			PurchasedLicence licence = new PurchasedLicence();

			try
			{
				licence.Licence = licenceDataContainer.Read();
				if (licence.Licence == null)
					return null;
			}
			catch (Exception ex)
			{
				// Read already wraps its failures, so a format error arrives here as a
				// LicenceFormatException nested in another.
				throw new LicenceFormatException(FrameworkResources.Instance.GetString("Licence.Licence.InvalidLicenceFormat"), ex);
			}
			licence.BinaryLicence = tempStream;

			return licence;
		}

		/// <summary>
		/// Reads the Int32 four bytes past FixedDataRefPos as an offset, then the Int32 four bytes
		/// past that offset, and returns the stream position after the second read plus that value.
		/// For example, values 100 and 50 give a second read that ends at 108, so the result is
		/// 158. The caller's position is restored.
		/// </summary>
		internal static int GetDynamicDataPosition(Stream stream)
		{
			var oldpos = stream.Position;
			stream.Seek(FixedDataRefPos + 4, SeekOrigin.Begin);
			// The reader is not disposed, since disposing a BinaryReader also closes its stream.
			var binaryReader = new BinaryReader(stream);
			long newPos = binaryReader.ReadInt32();
			stream.Seek(newPos + 4, SeekOrigin.Begin);
			var dynamicBlockPosition = binaryReader.ReadInt32();
			var positionToUseAsStreamEnd = stream.Position + dynamicBlockPosition;
			stream.Seek(oldpos, SeekOrigin.Begin);
			// Convert.ToInt32 throws OverflowException when the sum exceeds the Int32 range.
			return Convert.ToInt32(positionToUseAsStreamEnd);
		}
	}
}
