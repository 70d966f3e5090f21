/*
 * Builds a map message tree from a sample XML file. ImportMapObjects loads the file into the
 * buffer, rejects anything under 60 characters, and hands off to ReadXML. ReadXML walks the
 * document segment by segment and turns each segment into an axMapSegment with one element per
 * key. It then hangs that segment under the nearest earlier segment one level up, which FindParent
 * finds from the depth list in m_arrXmlTags.
 */
using System.Collections;
using System.Xml;
using axTrans.Core;
using axTrans.Exceptions;




namespace axTrans.Map
{
    //Map File Adapter Class for XML Adapter
	public partial class axMapXMLAdapter: axMapAdapter
	{

        /// <summary>
        /// Each segment created so far, paired with its XML depth, in document order; FindParent
        /// searches it from the end.
        /// </summary>
        private ArrayList m_arrXmlTags = new ArrayList();

		//Default constructor for Map file XML adapter
		public axMapXMLAdapter()
		{
		}

		//Method used for getting map messages, used typically 
		// during Map file wizard.
		public override bool ImportMapObjects(string strFileName, axMapRoot root, axMapAdapterParams param)
		{
			axMapFileMsg msgRoot = (axMapFileMsg) root;
			Open(strFileName);
			int nSize = m_strBuff.Length;
			if (nSize < 60)		// xml 
				throw new axMapException("XML file should be at least 60 characters long.");
			
			ReadXML(msgRoot, param);
			return true;
		}

        // Find the parent in the Xml nodes
        private axMapSegment FindParent(int nDepth)
        {
            // Scanning backwards returns the most recent segment whose depth is at or below
            // nDepth; with recorded depths 0,1,2,1, a call with 1 returns the last depth-1
            // segment, not the depth-2 one.
            for (int i = m_arrXmlTags.Count - 1; i > -1; i--)
            {
                axXMLTag tag = (axXMLTag)m_arrXmlTags[i];

                if (nDepth >= tag.m_nDepth)
                {
                    return tag.m_mapSegm;
                }
            }
            // Nothing matched, so the caller adds the segment at the message root.
            return null;
        }

        // Read in Xml file to create the map
        private void ReadXML(axMapFileMsg msg, axMapAdapterParams param)
        {
            System.Xml.XmlReader xmlReader = null;

            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.ProhibitDtd = false;
                settings.XmlResolver = null;
                // Fragment conformance lets the reader accept more than one top-level element, and
                // the null resolver keeps it from fetching external resources.
                settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
                settings.CheckCharacters = false;
                settings.ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.None;
                settings.IgnoreProcessingInstructions = true;

                xmlReader = XmlReader.Create(new System.IO.StringReader(m_strBuff),settings);

                axXMLSegment axSegm = null;
                axXMLMsgEnumerator axEnum = new axXMLMsgEnumerator(xmlReader);
                while (axEnum.MoveNext())
                {
                    axSegm = (axXMLSegment)axEnum.Current;

                    // A skipped duplicate is not recorded in m_arrXmlTags, so any children it has
                    // attach to an earlier recorded segment instead.
                    if (param.RemoveDuplicates && Exists(axSegm.SegmentName))
                        continue;

                    //Add values to Segment element
                    axMapSegment segm = new axMapSegment();

                    // Add the elements
                    System.Collections.IDictionaryEnumerator etor = axSegm.GetEnumerator();
                    axMapElement newElem;
                    while (etor.MoveNext())
                    {
                        newElem = new axMapElement();
                        newElem.Name = (string)etor.Key;
                        newElem.InternStartTag = (string)etor.Key;
                        segm.Add(newElem);
                    }

                    segm.Name = axSegm.SegmentName;
                    segm.InternStartTag = axSegm.SegmentName;

                    // find a parent and add this new element to it.
                    axMapSegment parentNode = FindParent(axSegm.Depth - 1);
                    if (parentNode != null)
                        parentNode.Add(segm);
                    else
                        msg.Add(segm);		// add to main

                    m_arrXmlTags.Add(new axXMLTag(segm, axSegm.Depth));

                    Add(axSegm.SegmentName);

                }
            }
            finally
            {
                // Closing in finally releases the reader even when enumeration throws.
                if (xmlReader != null)
                    xmlReader.Close();
            }
        }
	}
}
