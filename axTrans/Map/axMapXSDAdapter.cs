using System;
using System.Collections;
using System.Xml;
using System.Xml.Schema;
using axTrans.Exceptions;
using System.IO;
using bradato.epreport;

namespace axTrans.Map
{
    //Map File Adapter Class for XML Schema Adapter
    public class axMapXSDAdapter : axMapAdapter
    {
        // The complex types being expanded, from the top element down to the current one.
        private ArrayList m_arrXsdTags = new ArrayList();

        //Default constructor for Map file XSD adapter
        public axMapXSDAdapter()
        {
        }

        //Method used for getting map messages, used typically 
        // during Map file wizard.
        public override bool ImportMapObjects(string strFileName, axMapRoot root, axMapAdapterParams param)
        {
            axMapFileMsg msgRoot = (axMapFileMsg)root;
            Open(strFileName);
            int nSize = m_strBuff.Length;
            if (nSize < 60)		// xml 
                throw new axMapException("XML Schema file should be at least 60 characters long.");
            
            // The schema's directory is passed in but not used by ReadXSD.
            ReadXSD(msgRoot, param, Path.GetDirectoryName(strFileName));
            return true;
        }

        // Read in the xml schema file
        private void ReadXSD(axMapFileMsg msg, axMapAdapterParams param, string path)
        {
            XmlSchemaSet schemaSet = new XmlSchemaSet();
            // The empty callback swallows schema warnings and errors raised through this handler,
            // so compilation carries on past them.
            schemaSet.ValidationEventHandler += new ValidationEventHandler(ValidationCallback);

            System.Xml.XmlReader myReader = null;
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.ProhibitDtd = false;
                settings.XmlResolver = null;
                settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
                settings.CheckCharacters = false;
                settings.ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.None;
                settings.IgnoreProcessingInstructions = true;
                myReader = XmlReader.Create(new System.IO.StringReader(m_strBuff), settings);
                // A null target namespace means the one declared inside the schema is used.
                schemaSet.Add(null, myReader);

                //Compile the schema
                schemaSet.Compile();

                foreach (XmlSchema schema in schemaSet.Schemas())
                {
                    //Recursively call method to gather member elements
                    foreach (XmlSchemaElement schemaElement in schema.Elements.Values)
                    {
                        TraverseParticle(schemaElement, msg);
                    }
                }
            }
            catch (Exception x)
            {
                // Rethrowing this way resets the stack trace of the original exception.
                throw (x);
            }
            finally
            {
                if (myReader != null) myReader.Close();
            }
        }

        // Traverse the xml schema given a particle
        private void TraverseParticle(XmlSchemaParticle particle, axMapObject segmParent)
        {
            //Particle is Element
            if (particle is XmlSchemaElement)
            {
                XmlSchemaElement xmlElement = particle as XmlSchemaElement;
                // Element references are skipped entirely, so referenced elements show up only as
                // their own global entries.
                if (xmlElement.RefName.IsEmpty)
                {
                    XmlSchemaType schemaType = xmlElement.ElementSchemaType;
                    XmlSchemaComplexType schemaComplexType = schemaType as XmlSchemaComplexType;

                    string name = xmlElement.QualifiedName.Name;

                    axMapSegment segm;

                    //If element is a complex type, traverse particles
                    if (schemaComplexType != null)
                    {
                        segm = new axMapSegment();
                        segm.Name = name;
                        segm.InternStartTag = name;
                        segmParent.Add(segm);
                        GetAttributes(schemaComplexType, segm);
                        // A type already being expanded above this element (a recursive type,
                        // such as a node holding nodes) is not expanded again inside itself.
                        if (m_arrXsdTags.Contains(schemaComplexType))
                            return;
                        m_arrXsdTags.Add(schemaComplexType);
                        TraverseParticle(schemaComplexType.ContentTypeParticle, segm);
                        m_arrXsdTags.Remove(schemaComplexType);
                    }
                    else
                    {
                        segm = new axMapSegment();
                        segm.Name = name;
                        segm.InternStartTag = name;
                        segmParent.Add(segm);
                    }
                }
            }
            //Particle is Sequence or Choice, traverse particles
            else if (particle is XmlSchemaGroupBase)
            {
                // Sequence and choice are both flattened into the same parent; choice alternatives
                // all appear as siblings.
                XmlSchemaGroupBase groupBase = particle as XmlSchemaGroupBase;

                //Cycle through these particles
                foreach (XmlSchemaObject particleAsObject in groupBase.Items)
                {
                    //cast base class into XmlSchemaParticle, allowing for traversing
                    XmlSchemaParticle childParticle =
                        (XmlSchemaParticle)particleAsObject;

                    //Recursive call to method
                    TraverseParticle(childParticle, segmParent);
                }
            }
        }

        //Get element attributes in a xsd schema
        private void GetAttributes(XmlSchemaComplexType complexType, axMapSegment segm)
        {
            // Attribute uses are available only after the schema set is compiled.
            if (complexType.AttributeUses.Count > 0)
            {
                IDictionaryEnumerator ienum =
                    complexType.AttributeUses.GetEnumerator();

                while (ienum.MoveNext())
                {
                    XmlSchemaAttribute attribute =
                        (XmlSchemaAttribute)ienum.Value;

                    axMapElement newAttrElement = new axMapElement();
                    newAttrElement.Name = attribute.Name;
                    newAttrElement.InternStartTag = attribute.Name;
                    segm.Add(newAttrElement);
                }
            }
        }

        private void ValidationCallback(object sender, ValidationEventArgs args)
        {
        }
    }
}
