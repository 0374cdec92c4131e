// Stand-in for the form web service of the test and live systems, which can't be had here. It
// hosts the contract of src/ZALRAVIOTestsystem/IFormWebService.cs at the addresses of App.config,
// accepts only the user name and password set there, and answers from the XSD form templates in
// templates/.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using BrineRel.ZALRAVIOTestsystem;

namespace BrineRel.Stubs
{
    class Program
    {
        static void Main(string[] args)
        {
            using (ServiceHost host = new ServiceHost(typeof(FormWebService)))
            {
                host.Open();
                foreach (var endpoint in host.Description.Endpoints)
                {
                    Console.WriteLine("Form web service stand-in listening at " + endpoint.Address);
                }
                // Runs until the process is stopped, with or without a console.
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }

    /// <summary>
    /// Accepts only the user name and password of the appSettings "user" and "password".
    /// </summary>
    public class CredentialValidator : UserNamePasswordValidator
    {
        public override void Validate(string userName, string password)
        {
            if (userName != ConfigurationManager.AppSettings["user"] || password != ConfigurationManager.AppSettings["password"])
            {
                throw new SecurityTokenException("Unknown user name or wrong password");
            }
        }
    }

    public class FormWebService : IFormWebService
    {
        /// <summary>
        /// The form templates: each XSD file in templates/, by its targetNamespace.
        /// </summary>
        static Dictionary<string, string> Templates()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates");
            return Directory.GetFiles(folder, "*.xsd").ToDictionary(
                file => (string)XDocument.Load(file).Root.Attribute("targetNamespace"));
        }

        /// <summary>
        /// The template file whose targetNamespace is inFormNamespace; a fault when there is none.
        /// </summary>
        static string TemplateFile(string inFormNamespace)
        {
            string file;
            if (inFormNamespace == null || !Templates().TryGetValue(inFormNamespace, out file))
            {
                throw new FaultException("No form template for namespace " + inFormNamespace);
            }
            return file;
        }

        public string GetFormSchema(string inFormNamespace)
        {
            return File.ReadAllText(TemplateFile(inFormNamespace));
        }

        public Dictionary<string, string> GetAllFormTemplatesForSite()
        {
            return Templates().ToDictionary(t => t.Key, t => Path.GetFileNameWithoutExtension(t.Value));
        }

        public string processForm(string inCommandXml, string inXmlFormData)
        {
            XDocument command = Parse(inCommandXml, "control");
            XDocument data = Parse(inXmlFormData, "data");
            string formNamespace = data.Root.Name.NamespaceName;
            XmlSchemaSet schemas = new XmlSchemaSet();
            schemas.Add(formNamespace, TemplateFile(formNamespace));
            List<string> errors = new List<string>();
            data.Validate(schemas, (sender, e) => errors.Add(e.Message));

            // The system is the last path segment of the address the call came in on.
            Uri address = OperationContext.Current.IncomingMessageHeaders.To;
            return new XElement("formResponse",
                new XAttribute("system", address.Segments.Last()),
                new XAttribute("command", command.Root.Name.LocalName),
                new XAttribute("namespace", formNamespace),
                new XAttribute("valid", errors.Count == 0),
                errors.Select(error => new XElement("error", error))).ToString();
        }

        static XDocument Parse(string inXml, string inWhat)
        {
            try
            {
                return XDocument.Parse(inXml);
            }
            catch (XmlException ex)
            {
                throw new FaultException("The " + inWhat + " XML is not well-formed: " + ex.Message);
            }
        }
    }
}
