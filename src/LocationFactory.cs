/*
 * Restructures one location element in place by sorting its direct Message children into a
 * LocationScene and a LocationPatient container. It can also copy in a given scene, move a
 * news-cutting message from the patient part to the scene part, or clear the messages. Every
 * public method changes the element passed to the constructor and returns that same element, so
 * the caller's tree changes as well. MoveNewsCuttingInformation is meant to follow a true result
 * from ExistsNewsCuttingInformation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class LocationFactory
    {
        #region Data

        private XElement Location { get; set; }

        #endregion

        public LocationFactory(XElement theLocation)
        {
            Location = theLocation;
        }

        public XElement Recreate(XElement theScene)
        {
            // The scene goes first, and every direct Message then moves into LocationPatient,
            // which is added even when no messages exist.
            CreateSceneLocation(theScene);
            CreatePatientLocation();

            return Location;
        }

        public XElement Split()
        {
            // The first message becomes the scene, e.g. three messages leave one in LocationScene
            // and two in LocationPatient; with no messages, First throws and the error is wrapped.
            CreateSceneLocation();
            if (Location.Elements("Message").Count() > 0)
                CreatePatientLocation();

            return Location;
        }

        public bool ExistsNewsCuttingInformation()
        {
            // True only for exactly one patient message with a Reference attribute, or failing
            // that exactly one with NewsCuttingReference; two Reference messages and none of the
            // other kind give false.
            if (Location.Element("LocationPatient") == null) return false;

            if (Location.Element("LocationPatient").Elements("Message").Where(aMessage => aMessage.Attribute("Reference") != null).Count() == 1) return true;
            else if (Location.Element("LocationPatient").Elements("Message").Where(aMessage => aMessage.Attribute("NewsCuttingReference") != null).Count() == 1) return true;
            else return false;
        }
        public XElement MoveNewsCuttingInformation()
        {
            // A Reference message takes priority over a NewsCuttingReference one; the element must
            // already have a LocationScene child.
            XElement aNewsCuttingMessage = Location.Element("LocationPatient").Elements("Message").Where(aMessage => aMessage.Attribute("Reference") != null).Count() == 1
                        ? Location.Element("LocationPatient").Elements("Message").Where(aMessage => aMessage.Attribute("Reference") != null).Single()
                        : Location.Element("LocationPatient").Elements("Message").Where(aMessage => aMessage.Attribute("NewsCuttingReference") != null).Single();

            // The copy is added before the original is removed, so the message lives only under
            // LocationScene afterwards.
            Location.Element("LocationScene").Add(new XElement(aNewsCuttingMessage));

            aNewsCuttingMessage.Remove();

            return Location;
        }

        public XElement Clear()
        {
            // Removes only direct Message children; messages already moved into the scene or
            // patient containers stay.
            Location.Elements("Message").Remove();
            return Location;
        }

        public XElement AddScene(XElement theScene)
        {
            Location.AddFirst(theScene);
            // Throws if the location already has a DisplayTitle, because an element cannot hold
            // duplicate attributes; Title and Location attributes must already exist.
            Location.Add(new XAttribute("DisplayTitle", theScene.Attribute("DisplayTitle").Value));
            Location.Attribute("Title").Value = theScene.Attribute("Id").Value;
            Location.Attribute("Location").Value = MedicalRecordProvider.Instance.GetLocationId(theScene.Attribute("Id").Value);
            return Location;
        }

        public XElement AddPatient(XElement thePatient)
        {
            Location.Add(thePatient);
            return Location;
        }

        private void CreateSceneLocation()
        {
            try
            {
                // The copy is inserted before the original is removed; LocationScene is not named
                // Message, so First still finds the original on the next line.
                Location.AddFirst(new XElement("LocationScene", new XElement(Location.Elements("Message").First())));
                Location.Elements("Message").First().Remove();
            }
            catch (Exception inner)
            {
                throw new GarbeLor("Create scene location by split generic location failed.", inner);
            }
        }

        private void CreateSceneLocation(XElement theScene)
        {
            try
            {
                Location.AddFirst(new XElement(theScene));
            }
            catch (Exception inner)
            {
                throw new GarbeLor("Create scene location by copy given scene failed.", inner);
            }
        }

        private void CreatePatientLocation()
        {
            try
            {
                XElement aPatient = new XElement("LocationPatient");
                // Walks backwards and puts each copy first, so messages keep their order in
                // LocationPatient.
                for (int index = Location.Elements("Message").Count(); index > 0; index--)
                {
                    aPatient.AddFirst(new XElement(Location.Elements("Message").ElementAt(index-1)));
                    // Only later elements have been removed so far, so index-1 still points at the
                    // message just copied.
                    Location.Elements("Message").ElementAt(index-1).Remove();
                }
                Location.Add(aPatient);
            }
            catch (Exception inner)
            {
                throw new GarbeLor("Create patient location by copy messages failed.", inner);
            }
        }
    }
}
