// Stand-in for the maker's framework: uDPI.UI.ControlFactory (creates controls, widgets, mediators and data items from definitions, by class name).
using System;
using System.Linq;
using System.Reflection;
using uDPI.Common;
using uDPI.Configuration;
using uDPI.Data;
using uDPI.Device;
using uDPI.Log;
using uDPI.UI.Mediators;

namespace uDPI.UI
{
    /// <summary>
    /// Creates the classes that the package names: a control for a ControlDefinition, a widget
    /// (with its controller and mediator) for a WidgetDefinition, a data item for a variable.
    /// A class is named by its simple or full name among the loaded assemblies, or
    /// assembly-qualified (then its assembly is loaded).
    /// </summary>
    public class ControlFactory
    {
        private readonly IClientDevice _Device;
        private readonly ILogger _Log;

        public ControlFactory(IClientDevice device, ILogger logger)
        {
            _Device = device;
            _Log = logger;
        }

        private static Type FindType(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var type = Type.GetType(name, false);
            if (type != null && baseType.IsAssignableFrom(type)) return type;
            return ConfigurationLoader.FindLoadedType(name, baseType);
        }

        /// <summary>Creates, joins and initializes the control of a definition; null when its class is not found.</summary>
        public IControl CreateControl(IWidgetController controller, ControlDefinition definition)
        {
            if (definition == null) return null;
            var className = string.IsNullOrEmpty(definition.Class) ? definition.TypeOf : definition.Class;
            var type = FindType(className, typeof(IControl));
            if (type == null) {
                _Log?.Error("ControlFactory::CreateControl: no control class " + className + " for " + definition.Name);
                return null;
            }
            var control = (IControl)Activator.CreateInstance(type);
            control.Definition = definition;
            control.Device = controller?.Device ?? _Device;
            control.Controller = controller;
            control.Logger = _Log;
            (controller as WidgetController)?.AddControl(definition.Name, control);
            control.Initialize();
            return control;
        }

        /// <summary>
        /// Creates a widget (its class takes the controller in its constructor and builds the
        /// widget's controls), then each mediator that the definition names (';'-separated; class
        /// constructor (name, controller, logger), public or not). The device lists the controller.
        /// </summary>
        public IWidget CreateWidget(IClientDevice device, WidgetDefinition definition, OperationMode mode)
        {
            if (definition == null) return null;
            var className = string.IsNullOrEmpty(definition.Class) ? definition.TypeOf : definition.Class;
            var type = FindType(className, typeof(IWidget));
            if (type == null) {
                _Log?.Error("ControlFactory::CreateWidget: no widget class " + className + " for " + definition.Name);
                return null;
            }
            var controller = new WidgetController(device ?? _Device, definition, mode, _Log);
            var widget = (IWidget)Activator.CreateInstance(type, controller);
            controller.Widget = widget;
            foreach (var mediator in (definition.Mediator ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(m => m.Trim())) {
                var mediatorType = FindType(mediator, typeof(IWidgetMediator));
                if (mediatorType == null) _Log?.Error("ControlFactory::CreateWidget: no mediator class " + mediator + " for " + definition.Name);
                else Activator.CreateInstance(mediatorType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new object[] { definition.Name, controller, _Log }, null);
            }
            controller.Device.WidgetCollection.Add(controller);
            return widget;
        }

        /// <summary>
        /// Creates the data item of a variable: its class (VariableDefinition.Class) takes (definition,
        /// device, strings, logger, mode). Null when the class is not found or cannot load here.
        /// </summary>
        public IDataItem CreateDataItem(VariableDefinition definition, OperationMode mode)
        {
            try {
                var type = FindType(definition?.Class, typeof(IDataItem));
                if (type != null) return (IDataItem)Activator.CreateInstance(type, definition, _Device, _Device.ResourceProvider, _Log, mode);
                _Log?.Error("ControlFactory::CreateDataItem: no data item class " + definition?.Class + " for " + definition?.Name);
            }
            catch (TypeLoadException e) {
                _Log?.Error("ControlFactory::CreateDataItem: data item class " + definition.Class + " does not load: " + e.Message);
            }
            return null;
        }
    }
}
