/*
 * Part of the small working replacement for the TI gateway's generated REST client (see Client.cs):
 * the API classes, with only the calls that easyTIInterface makes.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Org.OpenAPITools.Client;
using Org.OpenAPITools.Model;

namespace Org.OpenAPITools.Api
{
    /// <summary>
    /// The API classes of the generated client also take a base path or a Configuration in their
    /// constructors; these have only the implicit parameterless one, and every call goes to the
    /// static ApiClient.Rufe.
    /// </summary>
    public class AuthenticationAPIApi
    {
        public RestResponseToken Login(User user) => ApiClient.Rufe<RestResponseToken>(HttpMethod.Post, Routen.Login, user);
    }

    public class ConnectorSettingsAPIApi
    {
        public RestResponseConnectorSetting UpdateConnectorSetting(ConnectorSetting setting) =>
            ApiClient.Rufe<RestResponseConnectorSetting>(HttpMethod.Put, Routen.Konnektor, setting);

        public RestResponseConnectorSetting GetConnectorSetting() =>
            ApiClient.Rufe<RestResponseConnectorSetting>(HttpMethod.Get, Routen.Konnektor);

        public RestResponse<ConnectorCertificate> UpdateConnectorCertificateJson(ConnectorCertificate certificate) =>
            ApiClient.Rufe<RestResponse<ConnectorCertificate>>(HttpMethod.Put, Routen.KonnektorZertifikat, certificate);
    }

    public class ContextSettingsAPIApi
    {
        public CollectionRestResponseContext CreateContexts(List<Context> contexts) =>
            ApiClient.Rufe<CollectionRestResponseContext>(HttpMethod.Post, Routen.Kontexte, contexts);

        public CollectionRestResponseContext GetContexts() =>
            ApiClient.Rufe<CollectionRestResponseContext>(HttpMethod.Get, Routen.Kontexte);
    }

    public class ClientsystemSettingsAPIApi
    {
        public RestResponseClientsystemSetting UpdateClientsystemSettingWithJson(ClientsystemKeystore keystore) =>
            ApiClient.Rufe<RestResponseClientsystemSetting>(HttpMethod.Put, Routen.Clientsystem, keystore);

        public RestResponseClientsystemKeystore GetClientsystemSettingAsJson() =>
            ApiClient.Rufe<RestResponseClientsystemKeystore>(HttpMethod.Get, Routen.Clientsystem);
    }

    public class CardSettingsAPIApi
    {
        public RestResponse<CardSettings> UpdateCardSettings(CardSettings settings) =>
            ApiClient.Rufe<RestResponse<CardSettings>>(HttpMethod.Put, Routen.Karten, settings);
    }

    public class EPASettingsAPIApi
    {
        public RestResponse<ValueSetViewSetting> UpdateValueSetViewSetting(ValueSetViewSetting setting) =>
            ApiClient.Rufe<RestResponse<ValueSetViewSetting>>(HttpMethod.Put, Routen.ValueSetView, setting);
    }

    public class ProfileAPIApi
    {
        public RestResponse<ProfileSetting> UpdateProfileSetting(ProfileSetting setting) =>
            ApiClient.Rufe<RestResponse<ProfileSetting>>(HttpMethod.Put, Routen.Profil, setting);
    }

    public class UserAPIApi
    {
        public RestResponse<User> CreateUser(User user) => ApiClient.Rufe<RestResponse<User>>(HttpMethod.Post, Routen.Benutzer, user);

        public RestResponse<List<User>> GetUsers() => ApiClient.Rufe<RestResponse<List<User>>>(HttpMethod.Get, Routen.Benutzer);

        public RestResponse<User> ChangePasswordOfCurrentUser(string uuid, ChangePassword changePassword, object optionen) =>
            ApiClient.Rufe<RestResponse<User>>(HttpMethod.Put, Routen.Mit(Routen.Passwort, uuid), changePassword);
    }

    public class VersionAPIApi
    {
        public RestResponse<ApplicationVersion> GetApplicationVersion() =>
            ApiClient.Rufe<RestResponse<ApplicationVersion>>(HttpMethod.Get, Routen.Version);
    }

    public class SignatureAPIApi
    {
        public RestResponseSignedData SignSingleCmsFile(string cardHandle, string shortText, DataToBeSigned data) =>
            ApiClient.Rufe<RestResponseSignedData>(HttpMethod.Post,
                Routen.Mit(Routen.SignaturCms, cardHandle) + "?shortText=" + System.Uri.EscapeDataString(shortText ?? ""), data);

        public RestResponse<ComfortSignatureMode> GetComfortSignatureMode(string cardHandle) =>
            ApiClient.Rufe<RestResponse<ComfortSignatureMode>>(HttpMethod.Get, Routen.Mit(Routen.Komfort, cardHandle));

        public RestResponse<ComfortSignatureMode> ActivateComfortSignature(string cardHandle) =>
            ApiClient.Rufe<RestResponse<ComfortSignatureMode>>(HttpMethod.Post, Routen.Mit(Routen.KomfortEin, cardHandle));

        public RestResponse<ComfortSignatureMode> DeactivateComfortSignature(string cardHandle) =>
            ApiClient.Rufe<RestResponse<ComfortSignatureMode>>(HttpMethod.Post, Routen.Mit(Routen.KomfortAus, cardHandle));
    }

    public class PatientAPIApi
    {
        public RestResponse<List<Patient>> CreatePatients(List<TransientPatient> patients) =>
            ApiClient.Rufe<RestResponse<List<Patient>>>(HttpMethod.Post, Routen.Patienten, patients);

        public RestResponse<Patient> UpdatePatient(string uuid, TransientPatient patient) =>
            ApiClient.Rufe<RestResponse<Patient>>(HttpMethod.Put, Routen.Mit(Routen.Patient, uuid), patient);

        public PageableRestResponsePatient FindPatients(PatientSearch search) =>
            ApiClient.Rufe<PageableRestResponsePatient>(HttpMethod.Post, Routen.PatientenSuche, search);

        public RestResponseBoolean DeletePatient(string uuid) =>
            ApiClient.Rufe<RestResponseBoolean>(HttpMethod.Delete, Routen.Mit(Routen.Patient, uuid));
    }

    public class PatientAPIDocumentsApi
    {
        public RestResponse<List<DocumentInfo>> GetPatientDocuments(string patientUuid) =>
            ApiClient.Rufe<RestResponse<List<DocumentInfo>>>(HttpMethod.Get, Routen.Mit(Routen.PatientDokumente, patientUuid));
    }

    public class DocumentAPIUseDocumentApi
    {
        public RestResponse<DocumentInfo> GetDocumentInfo(string documentUuid) =>
            ApiClient.Rufe<RestResponse<DocumentInfo>>(HttpMethod.Get, Routen.Mit(Routen.Dokument, documentUuid));

        public Stream GetDocumentAsPdf(string documentUuid) => ApiClient.RufeStream(Routen.Mit(Routen.DokumentPdf, documentUuid));

        public Stream GetDocumentAsHtml(string documentUuid) => ApiClient.RufeStream(Routen.Mit(Routen.DokumentHtml, documentUuid));
    }

    public class PractitionersAPIApi
    {
        public RestResponse<List<Practitioner>> ReadAllLeistungserbringer() =>
            ApiClient.Rufe<RestResponse<List<Practitioner>>>(HttpMethod.Get, Routen.Leistungserbringer);

        public RestResponse<Practitioner> UpdateLeistungserbringer(string uuid, Practitioner practitioner) =>
            ApiClient.Rufe<RestResponse<Practitioner>>(HttpMethod.Put, Routen.Mit(Routen.EinLeistungserbringer, uuid), practitioner);

        public RestResponse<Practitioner> CreateLeistungserbringer(Practitioner practitioner) =>
            ApiClient.Rufe<RestResponse<Practitioner>>(HttpMethod.Post, Routen.Leistungserbringer, practitioner);
    }

    public class OrganizationsAPIApi
    {
        public RestResponse<List<Organization>> ReadAllOrganisation() =>
            ApiClient.Rufe<RestResponse<List<Organization>>>(HttpMethod.Get, Routen.Organisationen);

        public RestResponse<Organization> UpdateOrganisation(string uuid, Organization organization) =>
            ApiClient.Rufe<RestResponse<Organization>>(HttpMethod.Put, Routen.Mit(Routen.Organisation, uuid), organization);

        public RestResponse<Organization> CreateOrganisation(Organization organization) =>
            ApiClient.Rufe<RestResponse<Organization>>(HttpMethod.Post, Routen.Organisationen, organization);
    }
}
