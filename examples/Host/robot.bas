' Drives along the track, steers by a sensor, then slows down to a stop.
DIM speed AS INTEGER
DIM i AS INTEGER
DIM light AS INTEGER
speed = 50
FOR i = 1 TO 3
CALL drive(speed)
NEXT i
light = analog(2)
IF light > 100 THEN
motor 0, speed
ELSE
motor 1, speed
END IF
WHILE speed > 0
speed = slower(speed)
WEND
alloff
SUB drive(power%)
motor 0, power
motor 1, power
sleep 1
END SUB
FUNCTION slower%(power%)
slower = power - 10
END FUNCTION
