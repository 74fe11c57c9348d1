// Stand-in for the Revit API (Autodesk.Revit.DB and its MEP namespaces): only what this add-in calls; see README.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A connector of an MEP element; values come from the model file or a test.</summary>
    public class Connector : APIObject
    {
        public ConnectorProfileType Shape { get; set; } = ConnectorProfileType.Round;
        public double Radius { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public ConnectorType ConnectorType { get; set; } = ConnectorType.End;
        public MEPSystem MEPSystem { get; set; }
        public FlowDirectionType Direction { get; set; } = FlowDirectionType.Bidirectional;
        public XYZ Origin { get; set; } = XYZ.Zero;
        public Element Owner { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// IsConnected is always false in this stub, even for a connector that has a mate, unlike
        /// Revit, which reports whether the connector is joined to another one.
        /// </summary>
        public bool IsConnected => false;
        public Transform CoordinateSystem { get; set; } = Transform.Identity;
    }

    public class ConnectorSet : APIObject, IEnumerable<Connector>
    {
        private readonly List<Connector> items = new List<Connector>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Contains(Connector item) => items.Contains(item);
        public bool Insert(Connector item)
        {
            items.Add(item);
            return true;
        }

        public IEnumerator<Connector> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class ConnectorManager : APIObject
    {
        public ConnectorSet Connectors { get; } = new ConnectorSet();

        /// <summary>
        /// In Revit this set holds only the connectors that are not joined to anything; this stub
        /// returns every connector. That fits with IsConnected, which is always false here.
        /// </summary>
        public ConnectorSet UnusedConnectors => Connectors;

        public Element Owner { get; internal set; }

        public Connector Lookup(int index) => Connectors.Cast<Connector>().FirstOrDefault(c => c.Id == index);
    }

    /// <summary>The MEP side of a family instance (its connectors).</summary>
    public class MEPModel : APIObject
    {
        public ConnectorManager ConnectorManager { get; } = new ConnectorManager();
    }

    /// <summary>An MEP system element.</summary>
    public class MEPSystem : Element
    {
        public ConnectorSet ConnectorManagerConnectors => new ConnectorSet();
    }

    /// <summary>A duct, pipe, cable tray or conduit.</summary>
    public class MEPCurve : HostObject
    {
        public MEPCurve()
        {
            ConnectorManager = new ConnectorManager { Owner = this };
        }

        public MEPSystem MEPSystem { get; set; }

        public ConnectorManager ConnectorManager { get; }

        public double Diameter { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public ElementId ReferenceLevelId => LevelId;
    }

    public class MEPCurveType : ElementType
    {
    }

    /// <summary>A fabrication part; values come from the model file or a test.</summary>
    public class FabricationPart : Element
    {
        public FabricationHostedInfo HostedInfo { get; set; }

        public bool Straight { get; set; }

        public bool Hanger { get; set; }

        public XYZ Origin { get; set; } = XYZ.Zero;

        public ConnectorManager ConnectorManager { get; } = new ConnectorManager();

        public FabricationHostedInfo GetHostedInfo() => HostedInfo;

        public bool IsAStraight() => Straight;

        public bool IsAHanger() => Hanger;

        /// <summary>
        /// This always returns false in this stub, whereas Revit reports whether the fabrication
        /// part is a tap.
        /// </summary>
        public bool IsATap() => false;
    }

    public class FabricationHostedInfo : APIObject
    {
        public FabricationHostedInfo(ElementId hostId)
        {
            HostId = hostId;
        }

        public ElementId HostId { get; }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve
    {
        public DuctType DuctType
        {
            get => Document?.GetElement(GetTypeId()) as DuctType;
            set => ChangeTypeId(value.Id);
        }
    }

    public class DuctType : MEPCurveType
    {
    }

    public class MechanicalSystem : MEPSystem
    {
        public DuctSystemType SystemType { get; set; } = DuctSystemType.UndefinedSystemType;
    }

    public enum DuctSystemType
    {
        UndefinedSystemType = 0,
        SupplyAir = 1,
        ReturnAir = 2,
        ExhaustAir = 3,
        OtherAir = 4,
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
        public PipeType PipeType => Document?.GetElement(GetTypeId()) as PipeType;
    }

    public class PipeType : MEPCurveType
    {
    }

    public class PipingSystem : MEPSystem
    {
        public PipeSystemType SystemType { get; set; } = PipeSystemType.UndefinedSystemType;
    }

    public enum PipeSystemType
    {
        UndefinedSystemType = 0,
        SupplyHydronic = 7,
        ReturnHydronic = 8,
        DomesticHotWater = 9,
        DomesticColdWater = 10,
        Sanitary = 11,
        Vent = 12,
        Storm = 13,
        OtherPipe = 14,
        FireProtectWet = 15,
        FireProtectDry = 16,
        FireProtectPreaction = 17,
        FireProtectOther = 18,
        Fitting = 19,
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class CableTrayConduitBase : MEPCurve
    {
    }

    public class CableTray : CableTrayConduitBase
    {
        public XYZ CurveNormal { get; set; } = XYZ.BasisZ;
    }

    public class Conduit : CableTrayConduitBase
    {
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural = 0,
        Beam = 1,
        Brace = 2,
        Column = 3,
        Footing = 4,
        UnknownFraming = 5,
    }

    public class Rebar : Element
    {
        public ElementId GetHostId() => HostId;

        public ElementId HostId { get; set; } = ElementId.InvalidElementId;
    }
}
