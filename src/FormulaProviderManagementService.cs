/*
 * Keeps the formula resolver's set of providers in step with the element tree of an envoy's model.
 * When the model loads, the code walks the reference element's tree, registers each
 * IFormulaProvider it finds with FormulaManager.Resolver, and then subscribes to the transaction
 * manager. When the model is closing or the project closes, it unsubscribes first and then removes
 * every provider found by the same walk. While subscribed, it mirrors added or removed providers
 * and formula references. A normal transaction or a redo applies the change as it is; an undo
 * applies the opposite change.
 */
using System.Linq;
using System.Collections.Generic;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.Core;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// A service that handles the loading, closing, and addition/removal of IFormulaProvider objects in the project.
    /// </summary>
    public class FormulaProviderManagementService : EnvoyService
    {
        /// <summary>
        /// Keyword on which the formula owner parameter resolver will bind.
        /// </summary>
        public const string FormulaProviderOwnerBindingKeyword = "NationalInstruments.PatternBasedDigital.Model.FormulaProviderOwnerBindingKeyword";

        /// <inheritdoc/>
        protected override void OnModelLoaded(Envoy associatedEnvoy)
        {
            base.OnModelLoaded(associatedEnvoy);

            // Registration runs after the base class has handled the load, so the reference
            // element and its tree are examined in their loaded state.
            RegisterAllFormulaProviders(associatedEnvoy);
        }

        /// <inheritdoc/>
        protected override void OnModelClosing(Envoy associatedEnvoy)
        {
            // Teardown runs before the base class handles closing, which is the reverse of the
            // order used on load.
            UnregisterAllFormulaProviders(associatedEnvoy);

            base.OnModelClosing(associatedEnvoy);
        }

        /// <inheritdoc/>
        protected override void OnProjectClose(Envoy associatedEnvoy)
        {
            // Does the same teardown as model closing. If both paths run, the second `-=` is a
            // no-op, because removing a handler that is not attached does nothing.
            UnregisterAllFormulaProviders(associatedEnvoy);

            base.OnProjectClose(associatedEnvoy);
        }

        /// <summary>
        /// Returns the providers in depth-first pre-order: an element comes before its descendants.
        /// If the tree holds no providers, the list is empty.
        /// </summary>
        private static List<IFormulaProvider> GetAllFormulaProviders(Element element)
        {
            var formulaProviders = new List<IFormulaProvider>();

            GetAllFormulaProvidersInternal(formulaProviders, element);

            return formulaProviders;
        }

        private static void GetAllFormulaProvidersInternal(List<IFormulaProvider> formulaProviders, Element currentElement)
        {
            // The starting element counts too, so a root that implements IFormulaProvider is
            // included.
            var currentProvider = currentElement as IFormulaProvider;
            if (currentProvider != null)
            {
                formulaProviders.Add(currentProvider);
            }

            // Recurses once per nesting level of Components, so the call depth grows with the
            // depth of the tree.
            foreach (var childElement in currentElement.Components)
            {
                GetAllFormulaProvidersInternal(formulaProviders, childElement);
            }
        }

        private void RegisterAllFormulaProviders(Envoy associatedEnvoy)
        {
            // With a null envoy or no reference element, nothing is registered and no transaction
            // handler is attached.
            if (associatedEnvoy?.ReferenceElement == null)
            {
                return;
            }

            // The using block disposes the AutoDeferFormulaResolverRefresh object only after the
            // whole loop has finished.
            using (new AutoDeferFormulaResolverRefresh())
            {
                var childrenFormulaProviders = GetAllFormulaProviders(associatedEnvoy.ReferenceElement);
                foreach (var formulaProvider in childrenFormulaProviders)
                {
                    OnFormulaProviderAdded(formulaProvider);
                }
            }

            // Later edits are tracked only when a transaction manager exists. Without one,
            // providers added after load are never registered through this service.
            if (associatedEnvoy.ReferenceElement.TransactionManager != null)
            {
                associatedEnvoy.ReferenceElement.TransactionManager.TransactionStateChanged += OnTransactionStateChanged;
            }
        }

        private void UnregisterAllFormulaProviders(Envoy associatedEnvoy)
        {
            if (associatedEnvoy?.ReferenceElement == null)
            {
                return;
            }

            // Detaching comes before removal, which is the reverse of registration, so no
            // transaction events reach this handler during teardown.
            if (associatedEnvoy.ReferenceElement.TransactionManager != null)
            {
                associatedEnvoy.ReferenceElement.TransactionManager.TransactionStateChanged -= OnTransactionStateChanged;
            }

            using (new AutoDeferFormulaResolverRefresh())
            {
                var childrenFormulaProviders = GetAllFormulaProviders(associatedEnvoy.ReferenceElement);
                foreach (var formulaProvider in childrenFormulaProviders)
                {
                    OnFormulaProviderRemoved(formulaProvider);
                }
            }
        }

        private void OnFormulaProviderAdded(IFormulaProvider formulaProvider)
        {
            FormulaManager.Resolver.AddFormulaProvider(formulaProvider, true);
        }

        private void OnFormulaProviderRemoved(IFormulaProvider formulaProvider)
        {
            FormulaManager.Resolver.RemoveFormulaProvider(formulaProvider, true);
        }

        private void OnFormulaReferenceAdded(FormulaReference formulaReference)
        {
            // The formula is flagged dirty before the refresh runs, so the refresh sees it as
            // changed.
            formulaReference.Formula.IsDirty = true;

            FormulaManager.Resolver.Refresh();
        }

        private void OnFormulaReferenceRemoved(FormulaReference formulaReference)
        {
            // A refresh happens only when the removed reference's formula reports CanBeReferenced;
            // otherwise removing the reference causes no refresh.
            if (formulaReference.Formula.CanBeReferenced)
            {
                FormulaManager.Resolver.Refresh();
            }
        }

        private void OnTransactionStateChanged(object sender, TransactionEventArgs e)
        {
            // Only owner changes with IsValid set are kept; transactions of other kinds are
            // skipped. The query is deferred and evaluated once, by the foreach below.
            var changes =
                from transaction in e.Transactions
                let change = transaction.AsOwnerChange<Element, Element>()
                where change.IsValid
                select change;

            foreach (var change in changes)
            {
                // If a component matched both casts, the provider branch would win, because the
                // reference branch sits behind else-if.
                var formulaProvider = change.Component as IFormulaProvider;
                var formulaReference = change.Component as FormulaReference;

                switch (e.Reason)
                {
                    // Undo inverts the recorded change: undoing an Add removes the provider, and
                    // undoing a Remove re-adds it. For example, undoing the insertion of a
                    // provider unregisters it.
                    case TransactionChangeReason.Undo:
                        if (formulaProvider != null)
                        {
                            if (change.ChangeType == OwnerComponentChangeType.Add)
                            {
                                OnFormulaProviderRemoved(formulaProvider);
                            }
                            else if (change.ChangeType == OwnerComponentChangeType.Remove)
                            {
                                OnFormulaProviderAdded(formulaProvider);
                            }
                        }
                        else if (formulaReference != null)
                        {
                            if (change.ChangeType == OwnerComponentChangeType.Add)
                            {
                                OnFormulaReferenceRemoved(formulaReference);
                            }
                            else if (change.ChangeType == OwnerComponentChangeType.Remove)
                            {
                                OnFormulaReferenceAdded(formulaReference);
                            }
                        }
                        break;
                    // A committed transaction applies the recorded change directly, the same way
                    // Redo does.
                    case TransactionChangeReason.Transaction:
                        if (formulaProvider != null)
                        {
                            if (change.ChangeType == OwnerComponentChangeType.Add)
                            {
                                OnFormulaProviderAdded(formulaProvider);
                            }
                            else if (change.ChangeType == OwnerComponentChangeType.Remove)
                            {
                                OnFormulaProviderRemoved(formulaProvider);
                            }
                        }
                        else if (formulaReference != null)
                        {
                            if (change.ChangeType == OwnerComponentChangeType.Add)
                            {
                                OnFormulaReferenceAdded(formulaReference);
                            }
                            else if (change.ChangeType == OwnerComponentChangeType.Remove)
                            {
                                OnFormulaReferenceRemoved(formulaReference);
                            }
                        }
                        break;
                    // Any Reason other than Undo, Transaction or Redo matches no case, so those
                    // changes are ignored.
                    case TransactionChangeReason.Redo:
                        if (formulaProvider != null)
                        {
                            if (change.ChangeType == OwnerComponentChangeType.Add)
                            {
                                OnFormulaProviderAdded(formulaProvider);
                            }
                            else if (change.ChangeType == OwnerComponentChangeType.Remove)
                            {
                                OnFormulaProviderRemoved(formulaProvider);
                            }
                        }
                        else if (formulaReference != null)
                        {
                            if (change.ChangeType == OwnerComponentChangeType.Add)
                            {
                                OnFormulaReferenceAdded(formulaReference);
                            }
                            else if (change.ChangeType == OwnerComponentChangeType.Remove)
                            {
                                OnFormulaReferenceRemoved(formulaReference);
                            }
                        }
                        break;
                }
            }
        }
    }
}
