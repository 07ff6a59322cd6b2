// Stand-in for the plugin's component script: marks itself as run.
window.branetixComponentApplied = true;
