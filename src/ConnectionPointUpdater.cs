/*
 * Gives every connection point inside an updated linked part a fresh Guid and points connectors at
 * the new values. Each group level gathers an old-to-new Guid map and a connector list in the
 * instance fields, rewrites its connectors from that map, then clears both. As a result,
 * connectors are matched only against points in the same group level.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component.Connector;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    class ConnectionPointUpdater : ILinkedPartUpdater
    {
        Dictionary<Guid, Guid> connectionPointGUID = new Dictionary<Guid, Guid>();
        List<IConnector> connectors = new List<IConnector>();

        public void Update(LinkedPartUpdaterData data)
        {
            this.UpdateGUID(data.UpdatedLinkedPart);
        }

        private void UpdateGUID(GroupComponent group)
        {
            // Do not perform any update if there is no linkedpart
            if (group == null)
            {
                return;
            }

            // Cleared before and after the pass, so no entries from an earlier call leak into this
            // one.
            this.ClearConnectionCache();

            foreach (UIElement element in group.Children)
            {
                if (element is GroupComponent)
                {
                    // A nested group works on a cache of its own, so this group's cache is kept.
                    new ConnectionPointUpdater().UpdateGUID(element as GroupComponent);
                }
                else
                {
                    ConnectionPointCollection connCollection = ConnectorProperties.GetConnectionPoints(element);

                    if (connCollection != null && connCollection.Count != 0)
                    {
                        foreach (ConnectionPointInformation connInformation in connCollection)
                        {
                            Guid oldGuid = connInformation.Guid;
                            connInformation.Guid = Guid.NewGuid();
                            // Dictionary.Add throws if two points in the same group level share an
                            // old Guid.
                            this.connectionPointGUID.Add(oldGuid, connInformation.Guid);
                        }
                    }

                    if (element is IConnector)
                    {
                        this.connectors.Add((IConnector)element);
                    }
                }
            }

            // Runs only after all direct children are scanned, so a connector listed before its
            // points still finds them in the map.
            this.UpdateConnectorGUID(this.connectors);

            this.ClearConnectionCache();
        }

        private void UpdateConnectorGUID(List<IConnector> connectors)
        {
            if (this.connectionPointGUID == null)
            {
                return;
            }

            foreach (IConnector connector in connectors)
            {
                Guid newGuid;

                // An end whose Guid is not in the map, such as a point in another group level,
                // keeps its current value.
                if (this.connectionPointGUID.TryGetValue(connector.FirstConnectionPointGuid, out newGuid))
                {
                    connector.FirstConnectionPointGuid = newGuid;
                }

                if (this.connectionPointGUID.TryGetValue(connector.SecondConnectionPointGuid, out newGuid))
                {
                    connector.SecondConnectionPointGuid = newGuid;
                }
            }

        }

        private void ClearConnectionCache()
        {
            this.connectionPointGUID.Clear();
            this.connectors.Clear();
        }
    }
}
