/*
 * Part of the small working replacement for the TI gateway's generated REST client (see Client.cs):
 * the models, each carrying what its constructor takes as properties, so that it reaches the
 * gateway over the wire as JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Org.OpenAPITools.Model
{
    public class RestResponse<T>
    {
        [JsonProperty("data")]
        public T Data { get; set; }

        public string ToJson() => JsonConvert.SerializeObject(this, Formatting.Indented);
    }

    public class RestResponseToken : RestResponse<Token> { }
    public class RestResponseConnectorSetting : RestResponse<ConnectorSetting> { }
    public class CollectionRestResponseContext : RestResponse<List<Context>> { }
    public class RestResponseClientsystemSetting : RestResponse<ClientsystemKeystore> { }
    public class RestResponseClientsystemKeystore : RestResponse<ClientsystemKeystore> { }
    public class RestResponseSignedData : RestResponse<SignedData> { }
    public class PageableRestResponsePatient : RestResponse<List<Patient>> { }
    public class RestResponseBoolean : RestResponse<bool> { }

    public class Token
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }

    /// <summary>
    /// Without DataMember or JsonProperty names, Newtonsoft writes this stub's properties under
    /// their C# names, such as Username; the generated models name each property on the wire as the
    /// API spec does.
    /// </summary>
    public class User(string username = null, string password = null)
    {
        public string Username { get; set; } = username;
        public string Password { get; set; } = password;
        public string EasytiUUID { get; set; }
    }

    public class ChangePassword(string oldPassword, string newPassword)
    {
        public string OldPassword { get; set; } = oldPassword;
        public string NewPassword { get; set; } = newPassword;
    }

    public class ConnectorSetting(string host, bool tls)
    {
        public string Host { get; set; } = host;
        public bool Tls { get; set; } = tls;
    }

    public class ConnectorCertificate(string filename, byte[] data)
    {
        public string Filename { get; set; } = filename;
        public byte[] Data { get; set; } = data;
    }

    public class Context(string mandantId, string clientSystemId, string workplaceId, bool isDefault)
    {
        public string MandantId { get; set; } = mandantId;
        public string ClientSystemId { get; set; } = clientSystemId;
        public string WorkplaceId { get; set; } = workplaceId;
        public bool IsDefault { get; set; } = isDefault;
    }

    public class ClientsystemKeystore(string filename, byte[] data, string password)
    {
        public string Filename { get; set; } = filename;
        public byte[] Data { get; set; } = data;
        public string Password { get; set; } = password;
    }

    public class CardSettings(bool automaticReading)
    {
        public bool AutomaticReading { get; set; } = automaticReading;
    }

    /// <summary>
    /// No StringEnumConverter is attached in this stub, so Newtonsoft writes this enum and the
    /// others in this file as numbers, for example LIEiNZ as 0; the generated models mark their
    /// enums so that they go out as the spec's strings.
    /// </summary>
    public enum ValueSetView { LIEiNZ }

    public class ValueSetViewSetting(ValueSetView valueSetView)
    {
        public ValueSetView ValueSetView { get; set; } = valueSetView;
    }

    public class AuthorName(string givenName, string familyName, string middleName, string suffix, string title)
    {
        public string GivenName { get; set; } = givenName;
        public string FamilyName { get; set; } = familyName;
        public string MiddleName { get; set; } = middleName;
        public string Suffix { get; set; } = suffix;
        public string Title { get; set; } = title;
    }

    public class AuthorDoctor(string email, AuthorName nameValue, string type)
    {
        public string Email { get; set; } = email;
        public AuthorName NameValue { get; set; } = nameValue;
        public string Type { get; set; } = type;
    }

    public class AuthorInstitution(string name, string email)
    {
        public string Name { get; set; } = name;
        public string Email { get; set; } = email;
    }

    public enum HealthCareFacilityTypeCode { Value4 }

    public enum PracticeSettingCode { NUMBER72 }

    public class ProfileSetting(AuthorDoctor authorDoctor, AuthorInstitution authorInstitution,
        HealthCareFacilityTypeCode healthCareFacilityTypeCode, PracticeSettingCode practiceSettingCode)
    {
        public AuthorDoctor AuthorDoctor { get; set; } = authorDoctor;
        public AuthorInstitution AuthorInstitution { get; set; } = authorInstitution;
        public HealthCareFacilityTypeCode HealthCareFacilityTypeCode { get; set; } = healthCareFacilityTypeCode;
        public PracticeSettingCode PracticeSettingCode { get; set; } = practiceSettingCode;
    }

    public class ApplicationVersion
    {
        [JsonProperty("version")]
        public string _Version { get; set; }
        public string Buildtimestamp { get; set; }
        public string Architecture { get; set; }
    }

    public class DataToBeSigned(byte[] data)
    {
        public byte[] Data { get; set; } = data;
    }

    public class SignedData
    {
        public byte[] Data { get; set; }
    }

    public class ComfortSignatureMode
    {
        public bool Active { get; set; }
        public int CountRemaining { get; set; }
        public double TimeRemaining { get; set; }
    }

    public class StreetAddress(string street, string houseNumber, string country, string zip, string addition, string city)
    {
        public string Street { get; set; } = street;
        public string HouseNumber { get; set; } = houseNumber;
        public string Country { get; set; } = country;
        public string Zip { get; set; } = zip;
        public string Addition { get; set; } = addition;
        public string City { get; set; } = city;
    }

    public class InsuranceInformation(InsuranceInformation.BesonderePersonengruppeEnum besonderePersonengruppe,
        InsuranceInformation.DmpKennzeichenEnum dmpKennzeichen, InsuranceInformation.VersichertenartEnum versichertenart,
        InsuranceInformation.WopEnum wop, string validUntil, InsuranceInformation.InsuranceTypeEnum insuranceType,
        string costUnitId, string costUnitName)
    {
        public enum BesonderePersonengruppeEnum { Param00 }
        public enum DmpKennzeichenEnum { Param00 }
        public enum VersichertenartEnum { PFLICHTMIT, FAMILIENVERSICHERT, RENTNER }
        public enum InsuranceTypeEnum { GKV }
        public enum WopEnum
        {
            Param00, Param01, Param02, Param03, Param17, Param20, Param38, Param46, Param47, Param48, Param49, Param50,
            Param51, Param52, Param55, Param60, Param61, Param62, Param71, Param72, Param73, Param78, Param83, Param88,
            Param93, Param98
        }

        public BesonderePersonengruppeEnum BesonderePersonengruppe { get; set; } = besonderePersonengruppe;
        public DmpKennzeichenEnum DmpKennzeichen { get; set; } = dmpKennzeichen;
        public VersichertenartEnum Versichertenart { get; set; } = versichertenart;
        public WopEnum Wop { get; set; } = wop;
        public string ValidUntil { get; set; } = validUntil;
        public InsuranceTypeEnum InsuranceType { get; set; } = insuranceType;
        public string CostUnitId { get; set; } = costUnitId;
        public string CostUnitName { get; set; } = costUnitName;
    }

    public class TransientPatient(string insurantId, string firstName, string lastName, TransientPatient.GenderEnum gender,
        string namePrefix, string nameAddition, string title, string birthDate, string deathDate, StreetAddress address,
        TransientPatient.IdentifierTypeEnum identifierType, InsuranceInformation insuranceInformation, string email, bool active)
    {
        public enum GenderEnum { M, W, X }
        public enum IdentifierTypeEnum { KVNR }

        public string InsurantId { get; set; } = insurantId;
        public string FirstName { get; set; } = firstName;
        public string LastName { get; set; } = lastName;
        public GenderEnum Gender { get; set; } = gender;
        public string NamePrefix { get; set; } = namePrefix;
        public string NameAddition { get; set; } = nameAddition;
        public string Title { get; set; } = title;
        public string BirthDate { get; set; } = birthDate;
        public string DeathDate { get; set; } = deathDate;
        public StreetAddress Address { get; set; } = address;
        public IdentifierTypeEnum IdentifierType { get; set; } = identifierType;
        public InsuranceInformation InsuranceInformation { get; set; } = insuranceInformation;
        public string Email { get; set; } = email;
        public bool Active { get; set; } = active;
    }

    public class Patient
    {
        public string EasytiUUID { get; set; }
        public string InsurantId { get; set; }
        public bool Active { get; set; }
        public TransientPatient Details { get; set; }
    }

    public class PatientSearch
    {
        public enum StateEnum { ACTIVE }

        public string InsurantId { get; set; }
        public StateEnum? State { get; set; }
    }

    public class DocumentInfo
    {
        public string EasytiDocumentUUID { get; set; }
        public string DocType { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime UpdateTime { get; set; }
        public string DocState { get; set; }
        public string Filename { get; set; }
        public List<string> Tags { get; set; }
    }

    public class Practitioner(string identifier, Practitioner.IdentifierTypeEnum identifierType, string givenName,
        string surname, string title, Practitioner.QualificationTypeEnum qualificationType, string qualification,
        string telematikId, string email, string telephone, string uuid)
    {
        public enum IdentifierTypeEnum { Value2 }
        public enum QualificationTypeEnum { Value0, Value2 }

        public string Identifier { get; set; } = identifier;
        public IdentifierTypeEnum IdentifierType { get; set; } = identifierType;
        public string GivenName { get; set; } = givenName;
        public string Surname { get; set; } = surname;
        public string Title { get; set; } = title;
        public QualificationTypeEnum QualificationType { get; set; } = qualificationType;
        public string Qualification { get; set; } = qualification;
        public string TelematikId { get; set; } = telematikId;
        public string Email { get; set; } = email;
        public string Telephone { get; set; } = telephone;
        public string Uuid { get; set; } = uuid;
    }

    public class Organization(string identifier, Organization.IdentifierTypeEnum identifierType, string name,
        StreetAddress address, string telephone)
    {
        public enum IdentifierTypeEnum { NUMBER9_1BSNR }

        public string Identifier { get; set; } = identifier;
        public IdentifierTypeEnum IdentifierType { get; set; } = identifierType;
        public string Name { get; set; } = name;
        public StreetAddress Address { get; set; } = address;
        public string Telephone { get; set; } = telephone;
        public string Uuid { get; set; }
    }
}
