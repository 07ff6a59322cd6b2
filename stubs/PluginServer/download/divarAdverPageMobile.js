// Stand-in for the plugin's advert page script: holds what the app puts in place of its two placeholders,
// and answers ScriptApply once both scripts ran.
window.branetixAccessToken = 'CURRENT_ACCESS_TOKEN';
window.divarTokenKey = 'DIVAR_TOKEN_KEY';
window.testScriptIsApply = function () {
    return window.branetixComponentApplied ? 'ScriptApply' : 'Pending';
};
