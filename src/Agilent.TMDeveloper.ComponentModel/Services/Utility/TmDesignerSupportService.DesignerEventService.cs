namespace Agilent.TMDeveloper.ComponentModel.Services.Utility {
    using System.ComponentModel.Design;

    public partial class TmDesignerSupportService {

        /// <summary>
        /// Fetches the designer event service of the host, once, and follows its active designer changes
        /// and disposed designers.
        /// </summary>
        private void InitializeDesignerEventService() {
            // Subscribes only once: the field is set and the handlers attached together. If there
            // is no container or no service yet, the field stays null and a later call retries.
            if (m_designerEventService == null && ServiceContainer != null) {
                m_designerEventService = (IDesignerEventService)ServiceContainer.GetService(typeof(IDesignerEventService));

                if (m_designerEventService != null) {
                    m_designerEventService.ActiveDesignerChanged += new ActiveDesignerEventHandler(DesignerEventService_ActiveDesignerChanged);
                    m_designerEventService.DesignerDisposed += new DesignerEventHandler(DesignerEventService_DesignerDisposed);
                }
            }
        }
    }
}
