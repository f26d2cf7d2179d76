// placeholder effect: nothing is shaded
