using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

namespace Lanlavik.Security.Cryptography
{
    /// <summary>Classe statiques apportant une aide aux certficats X509.</summary>
    public static class CertificateHelper
    {
        #region Public Fields

        /// <summary>Filtres des fichiers de certificats pris en charges.</summary>
        public static readonly string CertificatFiltersFile = "*.pkcs|Fichiers PKCS|*.cer|Fichiers de certificats";

        #endregion

        #region Public Methods

        /// <summary>Localiser un certificat depuis l'ensemble des banques de certificats de la machine.</summary>
        /// <param name="identityCertificat">Identité du certificat.</param>
        /// <returns> Instance de certificat si trouvé, sinon null</returns>
        public static CertificateInformation LocateCertificate( CertificateIdentity identityCertificat )
        {
            return LocateCertificate( null , identityCertificat );
        }

        /// <summary>Localiser un certificat depuis l'ensemble des banques de certificats de la machine, par positionnement d'un filtre sur un champ du certificat.</summary>
        /// <param name="typeMatch">Methode de filtrage par X509FindType.</param>
        /// <param name="valueMatch">Valeur permettant le filtrage.</param>
        /// <returns> Instance de certificat, si trouvé ou null.</returns>
        public static CertificateInformation LocateCertificate( X509FindType typeMatch , Object valueMatch )
        {
            return LocateCertificate( null , typeMatch , valueMatch );
        }

        /// <summary>Créer un certificat généré, présent dans le magasin, protégé par un password.</summary>
        /// <param name="contextGeneration">Informations du certificat.</param>
        /// <returns>Certificat nouvellement crée.</returns>
        public static CertificateInformation CreateSelfSignCertificate(CertificateGeneratorContext contextGeneration)
        {
            // The PFX bytes are built by InternalCertificate; an empty or null result is treated
            // as a generation failure before any load is tried.
            Byte[] certificateData = InternalCertificate.CreateSelfSignCertificatePfxByITextSharp(contextGeneration);
            if (certificateData == null || certificateData.Length == 0)
            {
                throw new CertificateException( "IO.Security.Certificate.GenerateSelfSignedCertificateError" );
            }
            CertificateInformation certificateInformation = null;
            try
            {
                //X509KeyStorageFlags.MachineKeySet: Le certificat est chargé au niveau machine, au lieu du niveau utilisateur.
                //X509KeyStorageFlags.Exportable: Le certificat importé est importable.
                //X509KeyStorageFlags.PersistKeySet: Les clefs privées RSA pour le certificat sont stockées dans les clefs RSA de la machine.
                X509Certificate2 certificateInstance = new X509Certificate2(certificateData, contextGeneration.Password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

                // Pour exporter effectivement la clef privée, il faut passer par un CspKeyContainer
                RSACryptoServiceProvider rsaCryptoCertificateExportable = certificateInstance.PrivateKey as RSACryptoServiceProvider;
                // When the private key is not an RSACryptoServiceProvider, certificateInformation
                // stays null and the method returns null without throwing.
                if (rsaCryptoCertificateExportable != null)
                {
                    // Création de paramètres de CSP
                    CspParameters cspParameterCertificate = new CspParameters()
                    {
                        KeyNumber = (Int32)rsaCryptoCertificateExportable.CspKeyContainerInfo.KeyNumber,
                        ProviderType = 24, // PROV_RSA_AES
                        KeyContainerName = rsaCryptoCertificateExportable.CspKeyContainerInfo.KeyContainerName
                    };

                    RSACryptoServiceProvider rsaCryptoCertificateExported = null;
                    // Only an exportable key can be copied through ExportParameters(true);
                    // otherwise the certificate keeps its original key unchanged.
                    if (rsaCryptoCertificateExportable.CspKeyContainerInfo.Exportable == true)
                    {
                        rsaCryptoCertificateExported = new RSACryptoServiceProvider( rsaCryptoCertificateExportable.KeySize , cspParameterCertificate);
                        try
                        {
                            RSAParameters certificateParameter = rsaCryptoCertificateExportable.ExportParameters( true );
                            rsaCryptoCertificateExported.ImportParameters( certificateParameter );
                            certificateInstance.PrivateKey = rsaCryptoCertificateExported;
                        }
                        catch ( PlatformNotSupportedException )
                        {
                            // Mono keeps the key in memory and can't swap it: the certificate keeps its own, exportable, key.
                        }
                        catch ( Exception ex )
                        {
                            throw new CertificateException( "IO.Security.Certificate.LoadNewSelfSignedCertificateError" , ex );
                        }
                    }

                    CertificateIdentity certificatId = new CertificateIdentity()
                                                             {
                                                                 TypeStore = CertificateTypeStore.Memory ,
                                                             };
                    certificateInformation = CertificateInformationHelper.CreateInformation(certificatId, certificateInstance);
                }
            }
            catch (CryptographicException)
            {
                try
                {
                    X509Certificate2 certificateInstance = new X509Certificate2(certificateData, contextGeneration.Password, X509KeyStorageFlags.DefaultKeySet );
                    CertificateIdentity certificatId = new CertificateIdentity()
                                                             {
                                                                 TypeStore = CertificateTypeStore.Memory,
                                                             };
                    certificateInformation = CertificateInformationHelper.CreateInformation( certificatId , certificateInstance );
                }
                catch ( CryptographicException ex )
                {
                    throw new CertificateException( "IO.Security.Certificate.LoadNewSelfSignedCertificateError" , ex );
                }
            }
            return certificateInformation;
        }

        /// <summary>Récupérer dans toutes les banques de tous les certificats répondant aux critères.</summary>
        /// <returns> Une collection de Certificats ou null</returns>
        public static CertificateInformationCollection SelectAllCertificates()
        {
            CertificateInformationCollection allCertificats = new CertificateInformationCollection();
            // Every known store location is read; certificatId is built but not used, as
            // SelectCertificates builds its own identity.
            foreach (CertificateStoreLocation location in CertificateStoreLocationHelper.GetAllStore)
            {
                CertificateIdentity certificatId = new CertificateIdentity()
                                                         {
                                                             TypeStore = CertificateTypeStore.CertificateStore,
                                                             StoreLocation = location
                                                         };
                CertificateInformationCollection certificatInfos = SelectCertificates(location);
                // Empty or null results from a store are skipped, so the returned collection is
                // never null.
                if (certificatInfos != null && certificatInfos.Count > 0)
                {
                    allCertificats.AddRange(certificatInfos);
                }
            }
            return allCertificats;
        }

        /// <summary>Charger les certificats d'un magasin.</summary>
        /// <param name="storeLocation">Magasin de certificats.</param>
        /// <returns>Une collection de Certificats ou null</returns>
        public static CertificateInformationCollection SelectCertificates(CertificateStoreLocation storeLocation)
        {
            if (storeLocation == null)
            {
                throw new ArgumentNullException("storeLocation", CertificateException.GetMessage("IO.Security.Certificate.NoCertificateWithoutLocation"));
            }

            CertificateInformationCollection allCertificats = null;
            try
            {
                // The store is opened read-only; Close in the finally runs even when reading the
                // certificates fails.
                X509Store store = new X509Store(storeLocation.Name, storeLocation.Location);
                // Ouverture en mode lecture seule.
                store.Open(OpenFlags.ReadOnly);

                try
                {
                    X509Certificate2Collection allCertificates = store.Certificates;
                    CertificateIdentity certificatId = new CertificateIdentity()
                                                             {
                                                                 TypeStore = CertificateTypeStore.CertificateStore,
                                                                 StoreLocation = new CertificateStoreLocation()
                                                                                     {
                                                                                         Location = storeLocation.Location,
                                                                                         Name = storeLocation.Name,
                                                                                         Froozen = true
                                                                                     }
                                                             };
                    allCertificats = CertificateInformationHelper.CreateInformation(certificatId, allCertificates, true);
                }
                finally
                {
                    store.Close();
                }
            }
            catch (CryptographicException ex)
            {
                throw new CertificateException("IO.Security.Certificate.LoadFileCertificateError", ex);
            }
            catch (SecurityException ex)
            {
                throw new CertificateException("IO.Security.Certificate.LoadFileCertificateError", ex);
            }
            // Always returns a collection, empty when the store gave nothing.
            if (allCertificats == null)
            {
                allCertificats = new CertificateInformationCollection();
            }
            return allCertificats;
        }

        /// <summary>Récupérer dans toutes les banques de tous les certificats répondant aux critères.</summary>
        /// <param name="identityCertificat">Identité du certificat.</param>
        /// <returns> Une collection de Certificats ou null</returns>
        public static CertificateInformationCollection SelectCertificates( CertificateIdentity identityCertificat )
        {
            return SelectCertificates( null , identityCertificat );
        }

        /// <summary>Récupérer dans toutes les banques de tous les certificats répondant aux critères.</summary>
        /// <param name="typeMatch">Methode de filtrage par X509FindType.</param>
        /// <param name="valueMatch">Valeur permettant le filtrage.</param>
        /// <returns> Une collection de Certificats ou null</returns>
        public static CertificateInformationCollection SelectCertificates( X509FindType typeMatch , Object valueMatch )
        {
            return SelectCertificates( null , typeMatch , valueMatch );
        }

        /// <summary>Récupérer dans toutes les banques de tous les certificats répondant aux critères.</summary>
        /// <param name="identifierType">Type d'identifiant du certificat dans le document.</param>
        /// <param name="identifierValue">Valeur d'identifiant du certificat dans le document.</param>
        /// <returns> Une collection de Certificats ou null</returns>
        public static CertificateInformationCollection SelectCertificates(SubjectIdentifierType identifierType, Object identifierValue)
        {
            return SelectCertificates( identifierType , identifierValue , String.Empty );
        }

        /// <summary>Récupérer dans toutes les banques de tous les certificats répondant aux critères.</summary>
        /// <param name="identifierType">Type d'identifiant du certificat dans le document.</param>
        /// <param name="identifierValue">Valeur d'identifiant du certificat dans le document.</param>
        /// <param name="certificateThumbprint">Empreinte du certificat.</param>
        /// <returns> Une collection de Certificats ou null</returns>
        public static CertificateInformationCollection SelectCertificates(SubjectIdentifierType identifierType, Object identifierValue, String certificateThumbprint)
        {
            return SelectCertificates( null , identifierType , identifierValue , certificateThumbprint );
        }

        /// <summary>Charger un certificat depuis un fichier.</summary>
        /// <param name="certificateFilePath">Chemin du fichier de certificat.</param>
        /// <returns>Une collection de Certificats ou null</returns>
        public static CertificateInformationCollection LoadCertificate(String certificateFilePath)
        {
            return LoadCertificate( certificateFilePath , null );
        }

        /// <summary>Charger un certificat depuis un fichier.</summary>
        /// <param name="certificateFilePath">Chemin du fichier de certificat.</param>
        /// <param name="filePassword">SecureString Password de protection du fichier de certificat.</param>
        /// <returns>Une collection de Certificats ou null</returns>
        public static CertificateInformationCollection LoadCertificate(String certificateFilePath, SecureString filePassword)
        {
            if (String.IsNullOrEmpty(certificateFilePath) == true)
            {
                throw new ArgumentNullException("certificateFilePath", CertificateException.GetMessage("IO.Security.Certificate.NoCertificateWithoutFilePath"));
            }
            if (File.Exists(certificateFilePath) == false)
            {
                throw new ArgumentException(CertificateException.GetMessage("IO.Security.Certificate.NoCertificateWithoutExistingFilePath"), "certificateFilePath");
            }

            CertificateInformationCollection allCertificate = null;
            try
            {
                X509Certificate2Collection certificateCollection = new X509Certificate2Collection();
                // UserKeySet and MachineKeySet are combined here; the password is turned into a
                // plain string for the import.
                certificateCollection.Import(certificateFilePath, InternalCertificate.CreateString(filePassword), X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);

                // The password is copied so the identity keeps its own instance independent of the
                // caller's SecureString.
                SecureString localPassword = null;
                if (filePassword != null)
                {
                    localPassword = filePassword.Copy();
                }
                CertificateIdentity certificatId = new CertificateIdentity()
                                                         {
                                                             TypeStore = CertificateTypeStore.File,
                                                             CertificateFilePath = certificateFilePath,
                                                             CertificateFilePassword = localPassword
                                                         };
                allCertificate = CertificateInformationHelper.CreateInformation(certificatId, certificateCollection, true);
            }
            catch (CryptographicException ex)
            {
                throw new CertificateException("IO.Security.Certificate.LoadFileCertificateError", ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new CertificateException("IO.Security.Certificate.LoadFileCertificateError", ex);
            }
            catch (SecurityException ex)
            {
                throw new CertificateException("IO.Security.Certificate.LoadFileCertificateError", ex);
            }
            catch (IOException ex)
            {
                throw new CertificateException("IO.Security.Certificate.LoadFileCertificateError", ex);
            }
            // Always returns a collection, empty when the file held nothing.
            if (allCertificate == null)
            {
                allCertificate = new CertificateInformationCollection();
            }
            return allCertificate;
        }

        /// <summary>Filtrer une liste de certificats sur les certificats utilisables pour signer.</summary>
        /// <param name="certificates">Liste de certificats.</param>
        /// <returns>Une collection de Certificats ou null</returns>
        public static CertificateInformationCollection SelectValidCertificates(CertificateInformationCollection certificates)
        {
            CertificateInformationCollection certificatesToSign = new CertificateInformationCollection();
            // A null or empty input yields an empty collection, never null.
            if (certificates != null && certificates.Count > 0)
            {
                foreach (CertificateInformation certInfosItem in certificates)
                {
                    // Keeps only certificates that are within their validity dates and hold a
                    // private key.
                    if (TryControlDatesAndPrivateKey(certInfosItem) == true)
                    {
                        certificatesToSign.Add(certInfosItem);
                    }
                }
            }
            return certificatesToSign;
        }

        /// <summary>Filtrer une liste de certificats sur les certificats utilisables pour signer.</summary>
        /// <param name="certificates">Liste de certificats.</param>
        /// <param name="keyUsage">Application de ce certificat. Si non null, alors au filtrage des dates de validité et d'existence de clef privée, filtre sur l'utilisation déclaré du certificat.</param>
        /// <returns>Une collection de Certificats ou null</returns>
        public static CertificateInformationCollection SelectValidCertificates(CertificateInformationCollection certificates, X509KeyUsageFlags keyUsage)
        {
            CertificateInformationCollection certificatesToSign = new CertificateInformationCollection();
            if (certificates != null && certificates.Count > 0)
            {
                foreach (CertificateInformation certInfosItem in certificates)
                {
                    // On top of dates and private key, every requested usage flag must be declared
                    // by the certificate.
                    if (TryControlDatesPrivateKeyAndUsage(certInfosItem,
                                                                        keyUsage) == true)
                    {
                        certificatesToSign.Add(certInfosItem);
                    }
                }
            }
            return certificatesToSign;
        }

        /// <summary>Charger les certificats d'un magasin.</summary>
        /// <param name="certificates">Collection de certificats à filtrer, peut être null.</param>
        /// <param name="typeMatch">Methode de filtrage par X509FindType.</param>
        /// <param name="valueMatch">Valeur permettant le filtrage.</param>
        /// <returns>Une collection de Certificats ou null</returns>
        public static CertificateInformationCollection SelectCertificates( CertificateInformationCollection certificates , X509FindType typeMatch , Object valueMatch )
        {
            CertificateInformationCollection allCertificates = certificates;
            // A null collection means searching all machine stores, which opens each store.
            if ( allCertificates == null )
            {
                allCertificates = SelectAllCertificates();
            }
            return CertificateInformationHelper.Filter( allCertificates , typeMatch , valueMatch );
        }

        /// <summary>Récupérer les certificats répondant aux critères par rapport à leurs identifiants dans un document.</summary>
        /// <param name="certificates">Collection de certificats à filtrer, peut être null.</param>
        /// <param name="identifierType">Type d'identifiant du certificat dans le document.</param>
        /// <param name="identifierValue">Valeur d'identifiant du certificat dans le document.</param>
        /// <returns> Une collection de Certificats ou null</returns>
        public static CertificateInformationCollection SelectCertificates( CertificateInformationCollection certificates , SubjectIdentifierType identifierType , Object identifierValue )
        {
            return SelectCertificates( certificates , identifierType , identifierValue , String.Empty );
        }

        /// <summary>Récupérer les certificats répondant aux critères par rapport à leurs identifiants dans un document.</summary>
        /// <param name="certificates">Collection de certificats à filtrer, peut être null.</param>
        /// <param name="identifierType">Type d'identifiant du certificat dans le document.</param>
        /// <param name="identifierValue">Valeur d'identifiant du certificat dans le document.</param>
        /// <param name="certificateThumbprint">Empreinte du certificat.</param>
        /// <returns> Une collection de Certificats ou null</returns>
        public static CertificateInformationCollection SelectCertificates( CertificateInformationCollection certificates , SubjectIdentifierType identifierType , Object identifierValue , String certificateThumbprint )
        {
            CertificateInformationCollection allCertificates = null;

            CertificateInformationCollection localCertificates = certificates;
            if ( localCertificates == null )
            {
                localCertificates = SelectAllCertificates();
            }
            // An empty collection leaves the result null rather than empty, unlike the other
            // selection methods.
            if ( localCertificates != null && localCertificates.Count > 0 )
            {
                switch ( identifierType )
                {
                    case SubjectIdentifierType.IssuerAndSerialNumber:
                        // The identifier value must be an X509IssuerSerial here, or the cast
                        // throws InvalidCastException. Issuer is filtered first, then serial
                        // number, and the thumbprint only when non-empty, so each step narrows the
                        // previous result.
                        allCertificates = SelectCertificates( localCertificates , X509FindType.FindByIssuerDistinguishedName , ( (X509IssuerSerial)identifierValue ).IssuerName );
                        if ( allCertificates.Count > 0 )
                        {
                            allCertificates = SelectCertificates( allCertificates , X509FindType.FindBySerialNumber , ( (X509IssuerSerial)identifierValue ).SerialNumber );
                            if ( ( allCertificates.Count > 0 ) && ( String.IsNullOrEmpty( certificateThumbprint ) == false ) )
                            {
                                allCertificates = SelectCertificates( allCertificates , X509FindType.FindByThumbprint , certificateThumbprint );
                            }
                        }
                        break;
                    case SubjectIdentifierType.SubjectKeyIdentifier:
                        // For SubjectKeyIdentifier the identifier value is passed to the filter as
                        // is; the thumbprint then narrows the result only when it is non-empty.
                        allCertificates = SelectCertificates( localCertificates , X509FindType.FindBySubjectKeyIdentifier , identifierValue );
                        if ( ( allCertificates.Count > 0 ) && ( String.IsNullOrEmpty( certificateThumbprint ) == false ) )
                        {
                            allCertificates = SelectCertificates( allCertificates , X509FindType.FindByThumbprint , certificateThumbprint );
                        }
                        break;
                    // Any other identifier type returns the whole collection unfiltered, so
                    // callers must not assume a match was performed.
                    default:
                        allCertificates = localCertificates;
                        break;
                }
            }
            return allCertificates;
        }

        /// <summary>Charger les certificats d'une collection.</summary>
        /// <param name="certificates">Collection de certificats à filtrer, peut être null.</param>
        /// <param name="identityCertificat">Identité du certificat.</param>
        /// <returns>Une collection de Certificats ou null</returns>
        public static CertificateInformationCollection SelectCertificates( CertificateInformationCollection certificates , CertificateIdentity identityCertificat )
        {
            CertificateInformationCollection allCertificates = null;
            if ( identityCertificat == null )
            {
                return null;
            }

            CertificateInformationCollection localCertificates = certificates;
            if ( localCertificates == null )
            {
                localCertificates = SelectAllCertificates();
            }
            if ( localCertificates != null && localCertificates.Count > 0 )
            {
                if (String.IsNullOrEmpty( identityCertificat.Issuer ) == false)
                {
                    allCertificates = SelectCertificates( localCertificates , X509FindType.FindByIssuerDistinguishedName , identityCertificat.Issuer );
                    // An empty result is returned at once so later criteria never run on the full
                    // collection by mistake through the ?? fallback.
                    if ( allCertificates.Count <= 0 )
                    {
                        return allCertificates;
                    }
                }
                if ( String.IsNullOrEmpty( identityCertificat.SerialNumber ) == false )
                {
                    // The ?? falls back to the full collection when no issuer was given, so each
                    // criterion narrows whatever the previous one left.
                    allCertificates = SelectCertificates( allCertificates ?? localCertificates , X509FindType.FindBySerialNumber , identityCertificat.SerialNumber );
                    if ( allCertificates.Count <= 0 )
                    {
                        return allCertificates;
                    }
                }
                if ( String.IsNullOrEmpty( identityCertificat.Thumbprint ) == false )
                {
                    allCertificates = SelectCertificates( allCertificates ?? localCertificates , X509FindType.FindByThumbprint , identityCertificat.Thumbprint );
                }
            }
            // When the identity has no issuer, serial number or thumbprint, nothing is filtered
            // and the result stays null.
            return allCertificates;
        }

        /// <summary>Localiser un certificat depuis un ensemble de certificats.</summary>
        /// <param name="certificates">Liste de certificats à permettant le filtrage, peut être nulle.</param>
        /// <param name="identityCertificat">Identité du certificat.</param>
        /// <returns> Instance de certificat si trouvé, sinon null</returns>
        public static CertificateInformation LocateCertificate( CertificateInformationCollection certificates , CertificateIdentity identityCertificat )
        {
            CertificateInformation certificat = null;

            CertificateInformationCollection allCertificates = certificates;
            if ( allCertificates == null )
            {
                allCertificates = SelectAllCertificates();
            }
            if ( allCertificates != null && allCertificates.Count > 0 )
            {
                // This result is null when the identity carries no criteria: nothing is then filtered.
                CertificateInformationCollection certificatInfos = SelectCertificates( allCertificates , identityCertificat );
                // Exactly one match is required: zero or several matches throw, so a null return
                // only happens when the collection itself is empty.
                if ( certificatInfos == null || certificatInfos.Count <= 0 )
                {
                    throw new CertificateException( "IO.Security.Certificate.NoCertificateFiltered" );
                }
                if ( certificatInfos.Count > 1 )
                {
                    throw new CertificateException( "IO.Security.Certificate.MoreThanOneCertificateFiltered" );
                }
                certificat = certificatInfos[ 0 ];
            }
            return certificat;
        }

        /// <summary>Localiser un certificat dans toutes les banques de tous les certificats, par positionnement d'un filtre sur un champ du certificat.</summary>
        /// <param name="certificates">Liste de certificats à permettant le filtrage, peut être nulle.</param>
        /// <param name="typeMatch">Methode de filtrage par X509FindType.</param>
        /// <param name="valueMatch">Valeur permettant le filtrage.</param>
        /// <returns> Instance de certificat, si trouvé ou null.</returns>
        public static CertificateInformation LocateCertificate( CertificateInformationCollection certificates , X509FindType typeMatch , Object valueMatch )
        {
            CertificateInformation certificat = null;

            CertificateInformationCollection allCertificates = certificates;
            if ( allCertificates == null )
            {
                allCertificates = SelectAllCertificates();
            }
            if ( allCertificates != null && allCertificates.Count > 0 )
            {
                CertificateInformationCollection certificatInfos = SelectCertificates( allCertificates , typeMatch , valueMatch );
                if ( certificatInfos.Count <= 0 )
                {
                    throw new CertificateException( "IO.Security.Certificate.NoCertificateFiltered" );
                }
                if ( certificatInfos.Count > 1 )
                {
                    throw new CertificateException( "IO.Security.Certificate.MoreThanOneCertificateFiltered" );
                }
                certificat = certificatInfos[ 0 ];
            }
            return certificat;
        }

        /// <summary>Sauvegarder le certificat dans un magasin.</summary>
        /// <param name="certificateInformation">Instance de certificat à sauvegarder.</param>
        /// <param name="certificateStoreLocation">Magasin où ajouter le certificat.</param>
        public static void SaveTo(CertificateInformation certificateInformation, CertificateStoreLocation certificateStoreLocation)
        {
            if ((certificateInformation == null) || (certificateInformation.CertificateInstance == null))
            {
                throw new ArgumentNullException("certificateInformation", CertificateException.GetMessage("IO.Security.Certificate.NotSaveCertificateWithoutCertificate"));
            }
            if (certificateStoreLocation == null)
            {
                throw new ArgumentNullException("certificateStoreLocation", CertificateException.GetMessage("IO.Security.Certificate.NotSaveCertificateWithoutStoreInfo"));
            }

            X509Store store = null;
            try
            {
                store = new X509Store(certificateStoreLocation.Name, certificateStoreLocation.Location);
                // ReadWrite is needed to add; adding a certificate already present in the store
                // does not duplicate it.
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificateInformation.CertificateInstance);
            }
            catch (CryptographicException ex)
            {
                throw new CertificateException("IO.Security.Certificate.NotSaveCertificateToStoreError", ex);
            }
            finally
            {
                // When the X509Store constructor throws, store is still null and there is nothing to close.
                store?.Close();
            }
        }

        /// <summary>Sauvegarder les certificats dans un magasin.</summary>
        /// <param name="certificateInformations">Instances de certificats à sauvegarder.</param>
        /// <param name="certificateStoreLocation">Magasin où ajouter le certificat.</param>
        public static void SaveTo(CertificateInformationCollection certificateInformations, CertificateStoreLocation certificateStoreLocation)
        {
            if (( certificateInformations == null ) || (certificateInformations.Count <= 0))
            {
                throw new ArgumentNullException("certificateInformations", CertificateException.GetMessage("IO.Security.Certificate.NotSaveCertificateWithoutCertificate"));
            }
            if (certificateStoreLocation == null)
            {
                throw new ArgumentNullException("certificateStoreLocation", CertificateException.GetMessage("IO.Security.Certificate.NotSaveCertificateWithoutStoreInfo"));
            }

            // Certificates are saved one by one; a failure stops the loop and leaves earlier ones
            // already in the store.
            foreach (CertificateInformation currentCertificateInformation in certificateInformations)
            {
                SaveTo(currentCertificateInformation, certificateStoreLocation);
            }
        }

        /// <summary>Sauvegarder le certificat dans un fichier PKCS12.</summary>
        /// <param name="certificateInformation">Instance de certificat à sauvegarder.</param>
        /// <param name="certificateFilePath">Chemin du fichier où sauvegarder le certificat.</param>
        /// <param name="filePassword">SecureString Password de protection du fichier de certificat.</param>
        public static void SaveTo(CertificateInformation certificateInformation, String certificateFilePath, SecureString filePassword)
        {
            if ( (certificateInformation == null) || (certificateInformation.CertificateInstance == null) )
            {
                throw new ArgumentNullException("certificateInformation", CertificateException.GetMessage("IO.Security.Certificate.NotSaveCertificateWithoutCertificate"));
            }
            if (String.IsNullOrEmpty(certificateFilePath))
            {
                throw new ArgumentNullException("certificateFilePath", CertificateException.GetMessage("IO.Security.Certificate.NotSaveCertificateWithoutFilePath"));
            }

            // The password is checked before any file is touched, so a bad password never deletes
            // an existing file.
            ControlPassword(filePassword);
            
            try
            {
                Byte[] data = certificateInformation.CertificateInstance.Export(X509ContentType.Pfx, filePassword);
                if (( data != null ) && ( data.Length > 0 ))
                {
                    // The existing file is deleted only once the export has succeeded, so an
                    // export failure leaves it as it was.
                    if (File.Exists(certificateFilePath))
                    {
                        File.Delete(certificateFilePath);
                    }

                    // FileMode.Create with FileShare.None writes the exported bytes exclusively.
                    using (FileStream newKeyFile = new FileStream(certificateFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 1))
                    {
                        newKeyFile.Write(data, 0, data.Length);
                        newKeyFile.Flush();
                    }
                }
                else
                {
                    throw new CertificateException("IO.Security.Certificate.NotSaveCertificateWhenExportError");
                }
            }
            catch (CryptographicException ex)
            {
                throw new CertificateException("IO.Security.Certificate.NotSaveCertificateToFileError", ex);
            }
            catch (IOException ex)
            {
                throw new CertificateException("IO.Security.Certificate.NotSaveCertificateToFileError", ex);
            }
        }

        /// <summary>Sauvegarder les certificats dans un fichier PKCS12.</summary>
        /// <param name="certificateInformations">Instance de certificat à sauvegarder.</param>
        /// <param name="certificateFilePath">Chemin du fichier où sauvegarder le certificat.</param>
        /// <param name="filePassword">SecureString Password de protection du fichier de certificat.</param>
        public static void SaveTo(CertificateInformationCollection certificateInformations, String certificateFilePath, SecureString filePassword)
        {
            if ((certificateInformations == null) || (certificateInformations.Count <= 0))
            {
                throw new ArgumentNullException("certificateInformations", CertificateException.GetMessage("IO.Security.Certificate.NotSaveCertificateWithoutCertificate"));
            }
            if (String.IsNullOrEmpty(certificateFilePath))
            {
                throw new ArgumentNullException("certificateFilePath", CertificateException.GetMessage("IO.Security.Certificate.NotSaveCertificateWithoutFilePath"));
            }

            ControlPassword(filePassword);

            try
            {
                // The extension is forced to .pfx; for example "certs.cer" becomes "certs.pfx",
                // and only that file is deleted and written.
                certificateFilePath = Path.ChangeExtension(certificateFilePath, ".pfx"); // car export en Pfx

                Byte[] data = null;
                X509Certificate2Collection certificateCollection = certificateInformations.ToCertificates();
                // Export happens only when every entry produced a certificate; a count mismatch
                // leaves data null and raises the export error, and an existing file is kept.
                if (certificateCollection != null && certificateCollection.Count == certificateInformations.Count)
                {
                    data = certificateCollection.Export(X509ContentType.Pfx, InternalCertificate.CreateString(filePassword));
                }
                if (( data != null ) && ( data.Length > 0 ))
                {
                    if (File.Exists(certificateFilePath))
                    {
                        File.Delete(certificateFilePath);
                    }

                    using (FileStream newKeyFile = new FileStream(certificateFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 1))
                    {
                        newKeyFile.Write(data, 0, data.Length);
                        newKeyFile.Flush();
                    }
                }
                else
                {
                    throw new CertificateException("IO.Security.Certificate.NotSaveCertificateWhenExportError");
                }
            }
            catch (CryptographicException ex)
            {
                throw new CertificateException("IO.Security.Certificate.NotSaveCertificateToFileError", ex);
            }
            catch (IOException ex)
            {
                throw new CertificateException("IO.Security.Certificate.NotSaveCertificateToFileError", ex);
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Requires dates, private key and the DigitalSignature usage, throwing a
        /// CertificateException with the matching message on the first failure.
        /// </summary>
        internal static void ControlAllForSign(CertificateInformation certInfosItem)
        {
            // Contrôle du certificat avec usage
            ControlDatesPrivateKeyAndUsage(certInfosItem, X509KeyUsageFlags.DigitalSignature);

            // Contrôle de l'existence de la clef privée
            if ((certInfosItem.CertificateInstance == null) || ( certInfosItem.CertificateInstance.PrivateKey == null) )
            {
                throw new CertificateException("IO.Security.Certificate.NoSignWithoutPrivateKey");
            }
        }
        #endregion

        #region Private Methods

        private static void ControlPassword(SecureString filePassword)
        {
            if (filePassword == null)
            {
                throw new ArgumentNullException("filePassword", CertificateException.GetMessage("IO.Security.Certificate.NotSaveCertificateWithoutPassword"));
            }
            // At least 6 characters are required; a shorter password throws ArgumentNullException,
            // the same type as a missing one.
            if (filePassword.Length < 6)
            {
                throw new ArgumentNullException("filePassword", CertificateException.GetMessage("IO.Security.Certificate.NotSaveCertificateWithVoidPassword"));
            }
        }

        /// <summary>
        /// Checks run in order: null instance, validity dates, private key; the first failure sets
        /// the message id and returns false.
        /// </summary>
        private static Boolean TryControlDatesAndPrivateKey(CertificateInformation certInfosItem,
                                                            out String errorMessageId)
        {
            errorMessageId = String.Empty;

            // Contrôle de la validité de l'instance
            if (certInfosItem == null)
            {
                errorMessageId = "IO.Security.Certificate.NoSignWithoutValidCertInfo";
                return false;
            }

            // Contrôle du certificat
            if (certInfosItem.IsValid == false)
            {
                errorMessageId = "IO.Security.Certificate.NoSignWihtUnavailableKeyDates";
                return false;
            }

            // Contrôle de l'existence de la clef privée
            if (certInfosItem.HasPrivateKey == false)
            {
                errorMessageId = "IO.Security.Certificate.NoSignWithoutPrivateKey";
                return false;
            }

            return true;
        }
        private static Boolean TryControlDatesAndPrivateKey( CertificateInformation certInfosItem )
        {
            String localErrorMessageId = String.Empty;
            return TryControlDatesAndPrivateKey( certInfosItem , out localErrorMessageId );
        }

        /// <summary>
        /// Throwing form of the usage check: returns true or throws with the message id of the
        /// first failed rule.
        /// </summary>
        private static Boolean ControlDatesPrivateKeyAndUsage(CertificateInformation certInfosItem,
                                                                                                       X509KeyUsageFlags keyUsage)
        {
            String errorMessageId = String.Empty;
            if ( TryControlDatesPrivateKeyAndUsage(certInfosItem, keyUsage, out errorMessageId) == true)
            {
                return true;
            }
            throw new CertificateException(errorMessageId);
        }
        private static Boolean TryControlDatesPrivateKeyAndUsage(CertificateInformation certInfosItem,
                                                                                                       X509KeyUsageFlags keyUsage,
                                                                                                       out String errorMessageId)
        {
            errorMessageId = String.Empty;

            if ( TryControlDatesAndPrivateKey(certInfosItem, out errorMessageId) == false)
            {
                return false;
            }

            // Contrôle de l'usage
            if ((certInfosItem.Roles & keyUsage) != keyUsage)
            {
                // The message id depends on what was requested: signing flags first, then
                // encipherment flags, otherwise a generic usage message.
                if ( ( ( keyUsage & X509KeyUsageFlags.DigitalSignature ) == X509KeyUsageFlags.DigitalSignature ) ||  
                     ( ( keyUsage & X509KeyUsageFlags.KeyCertSign ) == X509KeyUsageFlags.KeyCertSign ) )
                {
                    errorMessageId = "IO.Security.Certificate.NoSignWithoutKeyAvailableToSign";
                }
                else if ( ( ( (keyUsage & X509KeyUsageFlags.DataEncipherment) != X509KeyUsageFlags.DataEncipherment ) &&
                            ( (keyUsage & X509KeyUsageFlags.EncipherOnly) != X509KeyUsageFlags.EncipherOnly ) ) == false || 
                            ( (keyUsage & X509KeyUsageFlags.KeyEncipherment) == X509KeyUsageFlags.KeyEncipherment ) )
                {
                    errorMessageId = "IO.Security.Certificate.NoSignWithoutKeyAvailableToCrypt";
                }
                else
                {
                    errorMessageId = "IO.Security.Certificate.NoSignWithoutKeyAvailableToUsage";
                }
                return false;
            }

            return true;
        }
        private static Boolean TryControlDatesPrivateKeyAndUsage(CertificateInformation certInfosItem,
                                                                                                      X509KeyUsageFlags keyUsage )
        {
            String errorMessageId = String.Empty;
            return TryControlDatesPrivateKeyAndUsage( certInfosItem , keyUsage , out errorMessageId );
        }

        #endregion
    }
}
