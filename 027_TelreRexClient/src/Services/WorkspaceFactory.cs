/*
 * Creates workspaces that each start with an unsplit grid layout and one widget. The widget is
 * requested from the injected widget factory under the key "videoPanel". The default set holds one
 * workspace named "Workspace 1".
 */
using System;
using System.Collections.Generic;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Services
{
    public class WorkspaceFactory : IWorkspaceFactory
    {
        private IWidgetFactory WidgetFactory { get; }

        public WorkspaceFactory(IWidgetFactory widgetFactory)
        {
            // The factory is checked here, so creating workspaces later never meets a null
            // factory.
            this.WidgetFactory = widgetFactory ?? throw new ArgumentNullException(nameof(widgetFactory));
        }

        public IReadOnlyList<Workspace> CreateDefaultWorkspaces()
        {
            return new[]
            {
                CreateWorkspace("Workspace 1"),
            };
        }

        public Workspace CreateWorkspace(string workspaceName)
        {
            if (workspaceName == null)
                throw new ArgumentNullException(nameof(workspaceName));

            // Each call builds a new layout and widget array, so workspaces share no layout or
            // widget objects.
            var layout = new WorkspaceLayout(GridSplit.CreateUnsplit());
            var screens = new[]
            {
                WidgetFactory.CreateWidget("videoPanel"),
            };
            return new Workspace(workspaceName, layout, screens);
        }
    }
}
