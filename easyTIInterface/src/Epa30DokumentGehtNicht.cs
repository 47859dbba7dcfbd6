/*
 * Attempts a document upload through the generated EPA30StatefulAPIApi client rather than a
 * hand-built multipart request. Test logs in, opens a fixed local PDF, builds one
 * document-metadata object and one submission-set object from fixed values, and calls
 * CreateEpaDocumentsV1 for a fixed patient. The private helpers each build one piece of the
 * metadata: author, roles, specialties, telecom entries or person name. Both the document author
 * and the submission-set author use them, so both describe the same person. Any exception from the
 * call is printed, and Test still returns 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using nsPszTools;
using static easyTIInterface.All;

using mitaVex;
using Org.OpenAPITools.Api;
using Org.OpenAPITools.Model;

namespace easyTIInterface
{
    internal class Epa30DokumentGehtNicht
    {
        internal static int Test(string[] args)
        {
            // Login uses the demo helper's built-in settings. The args are not read.
            T1_EasyTI_QuataRenDemoVersion.InitAndLogin();
            var ApiClient = new EPA30StatefulAPIApi();
            var patientUuid = "3caab62e-8bd8-415a-b0a9-3f5b39eee623";

            // One stream and one metadata entry are added, so the two lists have the same length.
            List<System.IO.Stream> documents = new();
            using var pdf = new System.IO.FileStream(@"C:\Users\Anwender\Desktop\pdf\TestPDF_A-2Ehex.pdf", FileMode.Open, FileAccess.Read);
            documents.Add(pdf);


            List<EpaDocumentCreateV1> documentsMetadata = new();
            {
                documentsMetadata.Add(SylelinDateiMetaDaten()); 
            }

            List<SubmissionSetAuthorV1> author = new();
            author.Add(NeuerAuthor());
            // The submission set gets the author list, a comment, a content type code and null as
            // its last argument.
            EpaSubmissionSetCreateV1 submissionSetMetadata = new(author,
                 "WComment",
                 new ValueSetEntryIdentifier("8", "urn:oid:1.3.6.1.4.1.19376.3.276.1.5.12"),
                 null);

            // No telematik ID is sent.
            var telematikId = (string?)null;
            // The catch only prints the exception, so the method returns 0 whether or not the
            // upload succeeded.
            try
            {
                var   appResponse = ApiClient.CreateEpaDocumentsV1(patientUuid, documents, documentsMetadata, submissionSetMetadata, telematikId);
                System.Console.WriteLine(appResponse);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception when calling EPA30StatefulAPIApi.createEpaDocumentsV1: " + e.Message);
            }


            return 0;
        }

        private static SubmissionSetAuthorV1 NeuerAuthor()
        {
            // The submission-set author takes a single institution object, whereas the document
            // author below takes a list.
            var authorInstitution = new AuthorInstitutionV1(institutionName: "Name der Inst");
            return new SubmissionSetAuthorV1
                (
                 authorInstitution: authorInstitution /*from submission set*/,
                  authorPerson: GetExtendedPersonName(),
                 authorRole: GetAuthorRoles(),
                 authorSpecialty: GetAuthorSpecialtys(),
                 authorTelecommunication: GetAuthorTelecommunications()
                );
        }

        private static EpaDocumentCreateV1 SylelinDateiMetaDaten()
        {
            List<DocumentAuthorV1> author = new();
            author.Add(CaldarosDocumentAuthorV1());

            List<ValueSetEntryIdentifier> confidentialityCode = new();
            confidentialityCode.Add(new ValueSetEntryIdentifier("N", "urn:oid:2.16.840.1.113883.5.25"));


            // Arguments follow the generated constructor's positional order. The DateTime
            // arguments are new DateTime(), which is DateTime.MinValue, and several optional ones
            // are null.
            EpaDocumentCreateV1 metadat = new(
                author,
                new ValueSetEntryIdentifier("BIL", "urn:oid:1.3.6.1.4.1.19376.3.276.1.5.8"),
                "Max Kommentar",
                confidentialityCode,
                new DateTime(),
                null,
                new ValueSetEntryIdentifier("urn:ihe:iti:xds:2017:mimeTypeSufficient", "urn:oid:1.3.6.1.4.1.19376.1.2.3"),
                new ValueSetEntryIdentifier("KHS", "urn:oid:1.3.6.1.4.1.19376.3.276.1.5.2"),
                new ValueSetEntryIdentifier("de-DE", "urn:oid:1.2.276.0.76.11.588"),
                GetExtendedPersonName(),
                "application/pdf",
                new ValueSetEntryIdentifier("MIKR", "urn:oid:1.3.6.1.4.1.19376.3.276.1.5.4"),
                null,
                new DateTime(),
                new DateTime(),
                null,
                null,
                "MaxTitel",
                new ValueSetEntryIdentifier("BILD", "urn:oid:1.3.6.1.4.1.19376.3.276.1.5.9"),
                "TestPDF_A-2.pdf"
            ); return metadat;
        }

        /// <summary>
        /// Builds the document author from a one-element institution list plus the same helpers
        /// used for the submission-set author.
        /// </summary>
        private static DocumentAuthorV1 CaldarosDocumentAuthorV1()
        {
            List<AuthorInstitutionV1> institutionen = new()
            {
                new AuthorInstitutionV1(institutionName :"MaxInstitution")
            };

            var authorPerson = GetExtendedPersonName();
            var authorRole = GetAuthorRoles();
            var authorSpecialty = GetAuthorSpecialtys();
            var authorTelecommunication = GetAuthorTelecommunications();

            var docAut1 = new DocumentAuthorV1(institutionen, authorPerson, authorRole, authorSpecialty, authorTelecommunication);
            return docAut1;
        }

        private static List<ExtendedTelecommunicationsNumberSchema> GetAuthorTelecommunications()
        {
            // Each helper returns a new one-element list on every call, so the two authors never
            // share a list instance.
            List<ExtendedTelecommunicationsNumberSchema> r = new();
            var one = new ExtendedTelecommunicationsNumberSchema(
                equipmentType: ExtendedTelecommunicationsNumberSchema.EquipmentTypeEnum.Phone,
                email: "test@test.de",
                telephoneNumber: "49442",
                useCode: ExtendedTelecommunicationsNumberSchema.UseCodeEnum.WP
            );
            r.Add(one);
            return r;
        }

        private static List<ValueSetEntryIdentifier> GetAuthorSpecialtys()
        {
            List<ValueSetEntryIdentifier> authorSpecialt = new();
            var a5 = new ValueSetEntryIdentifier(code: "148", codeSystem: "urn:oid:1.3.6.1.4.1.19376.3.276.1.5.11");
            authorSpecialt.Add(a5);
            return authorSpecialt;
        }

        private static List<ValueSetEntryIdentifier> GetAuthorRoles()
        {
            List<ValueSetEntryIdentifier> authorRole = new();
            var a6 = new ValueSetEntryIdentifier(code: "1", codeSystem: "urn:oid:1.3.6.1.4.1.19376.3.276.1.5.13");
            authorRole.Add(a6);
            return authorRole;
        }

        private static ExtendedPersonName GetExtendedPersonName()
        {
            // Positional values: null first, then a fixed given name, an identifier of type ZANR,
            // the family name and three empty strings.
            return new ExtendedPersonName(
                null,
                "Max",
                "999999991",
                IdentifierType.ZANR,
                "Mustermann",
                "",
                "",
                "");
        }
    }
}
