// Stand-in for the host editor's document framework (NationalInstruments.SourceModel): enlists an element's changes in the open transaction.
// The callbacks serve undo/redo only, which the host does; they are not kept.
using System;

namespace NationalInstruments.SourceModel
{
    /// <summary>
    /// Enlists changes (already made) in the open transaction.
    /// </summary>
    public interface ITransactionRecruiter
    {
        void EnlistPropertyItem<T>(Element element, string propertyName, T oldValue, T newValue, Action<T, TransactionItemCallbackReason> callback, TransactionHints hints = null);

        void EnlistPropertyChanged(Element element, string propertyName);

        void EnlistNonPersistedElementChange<T>(Element element, string propertyName, T oldValue, T newValue, Action<T, TransactionItemCallbackReason> callback, TransactionHints hints = null);

        void EnlistNonPersistedEditorChange<T>(string propertyName, T oldValue, T newValue, Action<T, TransactionItemCallbackReason> callback);
    }

    /// <summary>
    /// Records each enlisted change in the open transaction of the element's transaction manager.
    /// </summary>
    public class ElementTransactionRecruiter : ITransactionRecruiter
    {
        private readonly Element _element;

        public ElementTransactionRecruiter(Element element)
        {
            _element = element;
        }

        public void EnlistPropertyItem<T>(Element element, string propertyName, T oldValue, T newValue, Action<T, TransactionItemCallbackReason> callback, TransactionHints hints = null)
            => Record(element, propertyName);

        public void EnlistPropertyChanged(Element element, string propertyName) => Record(element, propertyName);

        public void EnlistNonPersistedElementChange<T>(Element element, string propertyName, T oldValue, T newValue, Action<T, TransactionItemCallbackReason> callback, TransactionHints hints = null)
            => Record(element, propertyName);

        public void EnlistNonPersistedEditorChange<T>(string propertyName, T oldValue, T newValue, Action<T, TransactionItemCallbackReason> callback)
            => Record(null, propertyName);

        private void Record(Element element, string propertyName)
        {
            _element.TransactionManager.Record(new TransactionItem(element, propertyName));
        }
    }
}
