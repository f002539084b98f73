// Stand-in for the host platform: the browser side of OOCodeEditor and OOMarkDownView.
export function selection(element) {
    return element ? [element.selectionStart, element.selectionEnd] : null;
}

export function interceptLinks(element, component) {
    element.addEventListener('click', event => {
        const link = event.target.closest('a[href]');
        if (!link || !element.contains(link))
            return;
        event.preventDefault();
        component.invokeMethodAsync('NavigateAsync', link.getAttribute('href'));
    });
}
