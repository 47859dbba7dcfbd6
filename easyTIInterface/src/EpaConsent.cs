/*
 * Runs three calls of the stateful record API for one fixed patient UUID: consent decisions, a
 * patient search filtered by that UUID, and an HTML rendering. Test runs them in that order. Each
 * call logs in again through the demo helper, creates its own API object and prints its result.
 * Each also turns any exception into a printed message, so the next call still runs.
 */
using System;
using System.Collections.Generic;
using Org.OpenAPITools.Api;
using Org.OpenAPITools.Model;
using mitaVex;

namespace easyTIInterface
{
    internal class EpaConsent
    {
        internal static int Test(string[] args)
        {
            // The return value of TestConsent is ignored, and Test always returns 0.
            TestConsent(args);
            TestEpaStatus(args);
            TestRenderEmlHtml(args);
            return 0;
        }

        internal static int TestConsent(string[] args)
        {
            T1_EasyTI_QuataRenDemoVersion.InitAndLogin();
            var ApiClient = new EPA30StatefulAPIApi();

            string patientUuid = "a44a08af-d4a4-4525-9028-f6fccfdd4360";

            try
            {
                Console.WriteLine("TestConsent");
                var appResponse = ApiClient.GetConsentDecisions(patientUuid);

                // Prints one line per function id with its decision. An empty Data list prints
                // only the heading.
                foreach (var e in appResponse.Data)
                {
                    Console.WriteLine(e.FunctionId + " " + e.Decision.ToString());
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception when calling EPA30StatefulAPIApi.getConsentDecisions: " + e.Message);
            }

            return 0;
        }
        private static void TestEpaStatus(string[] args)
        {
            T1_EasyTI_QuataRenDemoVersion.InitAndLogin();
            var ApiClient = new EPA30StatefulAPIApi();

            string patientUuid = "a44a08af-d4a4-4525-9028-f6fccfdd4360";


            List<String> TelemtikIds = new();
            List<String> PatientUuids = new();
            PatientUuids.Add(patientUuid);

            // The filter names just this patient UUID and no telematik IDs.
            var filter = new Epa3PatientFilterV1(TelemtikIds, PatientUuids);
            try
            {
                Console.WriteLine("TestEpaStatus");
                var appResponse = ApiClient.SearchEpaPatients(filter);

                // i numbers the returned patients starting from 1.
                int i = 0;
                foreach (var e in appResponse.Data)
                {
                    i++;
                    Console.WriteLine();
                    Console.WriteLine(i);
                    Console.WriteLine(e.EpaHost);
                    Console.WriteLine(e.InsurantId);
                    Console.WriteLine(e.PatientUuid);
                    // Entitlements are labelled a, b, c and so on. After z the increment continues
                    // with the next characters, { then |, so the labels stay single characters but
                    // leave the alphabet.
                    char regnr = 'a';
                    foreach(var r in e.EpaEntitlementList) 
                    {
                        Console.WriteLine("  " + regnr);
                        Console.WriteLine("  " + r.EasytiUuid);
                        Console.WriteLine("  " + r.TelematikId);
                        // ValidToDate is formatted with the current culture.
                        Console.WriteLine("  " + r.ValidToDate.ToString());
                        regnr++;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception when calling EPA30StatefulAPIApi.searchEpaPatients: " + e.Message);
            }

        }

        private static void TestRenderEmlHtml(string[] args)
        {
            T1_EasyTI_QuataRenDemoVersion.InitAndLogin();
            var ApiClient = new EPA30StatefulAPIApi();
            string patientUuid = "a44a08af-d4a4-4525-9028-f6fccfdd4360";
            var telematikId = (string?)null;

            try
            {
                var appResponse = ApiClient.RenderStatefulEmlHtml(patientUuid, telematikId);
                // Prints the response through its ToString.
                Console.WriteLine(appResponse);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception when calling EPA30StatefulAPIApi.renderStatefulEmlHtml: " + e.Message);
            }
        }
    }
}
