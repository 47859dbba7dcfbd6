using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Utilities;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace mitaVex
{
    internal class TelematikID
    {
        internal static int Test()
        {
            var bytes = File.ReadAllBytes(@"T:\BerndsTestX509Certificate.cer");

            var cert = new X509Certificate2(bytes);
            var extensions = cert.Extensions.GetEnumerator();
            while (extensions.MoveNext())
            {
                X509Extension ext = extensions.Current;

                if (TelematikID.telem_id_oid == ext.Oid.Value) //Zertifikatserweiterung für ADMISSION, die die Telematik-Id enthält
                {
                    byte[] derData = ext.RawData;
                    Asn1InputStream derOut = new Asn1InputStream(derData);
                    Asn1Object read;

                    //eine Zertifikatserweiterung für ADMISSION enthält mehrere Informationen:
                    //- AdmissionAuthority (GemIdentifier)
                    //- ContentsOfValue
                    // - ContentsOfValue.Name (BefoererName)
                    //- ContentsOfValue.ProfessionInfo (ProfessionInfo)
                    //-   name
                    //    namingauthority
                    //    professionItem
                    //    professionOId (GematikProfesionOId)
                    //    registrationNumber (rpid)
                    //- ContentsOfValue.AdmissionNumber (Telid)

                    while ((read = derOut.ReadObject()) != null)
                    {
                        Console.WriteLine("While");
                        Console.WriteLine("DumpAsString: " + Asn1Dump.DumpAsString(read));
                        Console.WriteLine("ToString: " + read.ToString());

                        var seq = Asn1Sequence.GetInstance(read);
                        seq = Asn1Sequence.GetInstance(seq[seq.Count - 1]); //das letzte element der Top-Level-Sequenz ist die Telematik-ID-Sequenz
                        seq = Asn1Sequence.GetInstance(seq[0]);             //die Telematik-ID-Sequenz ist eine Sequenz mit der Sequenz als einzigem Element
                        seq = Asn1Sequence.GetInstance(seq[0]);             //admissions ist eine  Sequenz mit der Information als einzigem Element
                        seq = Asn1Sequence.GetInstance(seq[0]);             //das einzige Element der Admissions-Sequenz ist die Information-Sequenz

                        Console.WriteLine("erg: " + seq[2]);                //Element 0 ist der Name(?), 1 sowas wie institutionId(?), 2 ist schließlich die Telematik-ID, 3 eine rpId(?)
                    }
                }
            }
            return 0;
        }

        class param
        {
            public string ZertFileWin;
        }
        internal static int GibTelematikIDAusZertifikat(String[] args)
        {
            var par = Tools.ParamObjectFromCommandLine<param>(args);
            var bytes = File.ReadAllBytes(par.ZertFileWin);

            var cert = new X509Certificate2(bytes);
            var extensions = cert.Extensions.GetEnumerator();
            while (extensions.MoveNext())
            {
                X509Extension ext = extensions.Current;

                if (TelematikID.telem_id_oid == ext.Oid.Value) //Zertifikatserweiterung für ADMISSION, die die Telematik-Id enthält
                {
                    byte[] derData = ext.RawData;
                    Asn1InputStream derOut = new Asn1InputStream(derData);
                    Asn1Object read;

                    //eine Zertifikatserweiterung für ADMISSION enthält mehrere Informationen:
                    //- AdmissionAuthority (GemIdentifier)
                    //- ContentsOfValue
                    // - ContentsOfValue.Name (BefoererName)
                    //- ContentsOfValue.ProfessionInfo (ProfessionInfo)
                    //-   name
                    //    namingauthority
                    //    professionItem
                    //    professionOId (GematikProfesionOId)
                    //    registrationNumber (rpid)
                    //- ContentsOfValue.AdmissionNumber (Telid)

                    while ((read = derOut.ReadObject()) != null)
                    {
                        var seq = Asn1Sequence.GetInstance(read);
                        seq = Asn1Sequence.GetInstance(seq[seq.Count - 1]); //das letzte element der Top-Level-Sequenz ist die Telematik-ID-Sequenz
                        seq = Asn1Sequence.GetInstance(seq[0]);             //die Telematik-ID-Sequenz ist eine Sequenz mit der Sequenz als einzigem Element
                        seq = Asn1Sequence.GetInstance(seq[0]);             //admissions ist eine  Sequenz mit der Information als einzigem Element
                        seq = Asn1Sequence.GetInstance(seq[0]);             //das einzige Element der Admissions-Sequenz ist die Information-Sequenz
                        Ausgabe.Write("" + seq[2]);                         //Element 0 ist der Name(?), 1 sowas wie institutionId(?), 2 ist schließlich die Telematik-ID, 3 eine rpId(?)
                        return 0;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Object identifier für die Telematik-ID (d.h. x509-Zertifikatserweiterung der Version 3) im X509-Zertifikat
        /// </summary>
        const string telem_id_oid = "1.3.36.8.3.3";
    }
}
