/*
 * Contract for types that write themselves through an XmlWriter and expose a Close step.
 */
using System.Xml;

namespace RailConfiguratorInterface.Model.XmlProjectModel
{
    public interface ISerializable
    {
        void Serialize(XmlWriter xmlWriter);

        void Close();
    }
}
